/*
 * Event data carrying the name of a queue reported empty; created only inside this assembly.
 */
using System;

namespace Obrovio.Common.Communication.WebCalls
{
    public class QueueEmptyEventArgs : EventArgs
    {
        public string QueueName { get; private set; }

        internal QueueEmptyEventArgs(string queueName)
        {
            QueueName = queueName;
        }
    }
}
