namespace Obrovio.Common.Mail
{
    /// <summary>
    /// Sending state of a message; NotSaved is 0, the default.
    /// </summary>
    public enum MessageStatus : byte
    {
        NotSaved = 0,
        Sending = 1,
        Sent = 2,
        NotSent = 3
    }
}
