/*
 * Tests SMS part counting and a round trip through the file-backed message queue.
 */
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Obrovio.Common.Communication.Messaging;
using Xunit;

namespace Obrovio.Common.Tests;

public class MessagingTests
{
    [Fact]
    public void SmsWithSpacesAndDigitsIsCountedInStandardParts()
    {
        // "Code 12345 " is 11 characters; repeated 20 times it gives 220 characters of letters,
        // digits and spaces. That is too long for one part, and the test expects exactly two
        // standard parts.
        var sms = new SmsMessage { To = "48600100200", Message = string.Concat(Enumerable.Repeat("Code 12345 ", 20)) };

        Assert.Equal(2, sms.GetPartsCount());
    }

    [Fact]
    public void MessagesSentThroughMQSenderAreReceivedThroughMQReceiverInOrder()
    {
        string root = Path.Combine(Path.GetTempPath(), "mq-test-" + Guid.NewGuid().ToString("N"));
        // Set before the receiver and sender are built, so both use this fresh temporary root. The
        // `finally` block clears the variable and deletes the folder, so later tests don't share
        // queue files.
        Environment.SetEnvironmentVariable("MESSAGING_QUEUES_PATH", root);
        try
        {
            var received = new BlockingCollection<MessageEventArgs>();
            using var receiver = new MQReceiver(@".\ObrovioSMS");
            receiver.Message += (s, e) => received.Add(e);
            // Receiving starts before anything is sent, so neither message can be missed.
            receiver.BeginReceive();

            // The receiver opens the queue by path, and the sender opens it by the format name
            // looked up from its label; both must resolve to the same queue.
            using var sender = new MQSender(MQBase.GetPublicQueueFormatNameByLabel("ObrovioSMS"));
            sender.Send(new SmsMessage { To = "48600100200", Message = "first" }, "SMS_OUT", string.Empty);
            sender.Send(new SmsMessage { To = "48600100200", Message = "second" }, "SMS_OUT", string.Empty);

            // Each take waits up to 10 s. The first item taken must be "first", which checks that
            // order is kept.
            Assert.True(received.TryTake(out var first, TimeSpan.FromSeconds(10)));
            Assert.True(received.TryTake(out var second, TimeSpan.FromSeconds(10)));
            Assert.Equal("SMS_OUT", first.Label);
            Assert.Equal("first", JsonConvert.DeserializeObject<SmsMessage>(first.StringMessage).Message);
            Assert.Equal("second", JsonConvert.DeserializeObject<SmsMessage>(second.StringMessage).Message);
        }
        finally
        {
            Environment.SetEnvironmentVariable("MESSAGING_QUEUES_PATH", null);
            Directory.Delete(root, recursive: true);
        }
    }
}
