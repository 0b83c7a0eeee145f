/*
 * Cancelable event data that carries the mail Message being handled.
 */
using System.ComponentModel;

namespace Obrovio.Common.Mail
{
    public class CancelMessageEventArgs : CancelEventArgs
    {
        public Message Message { get; set; }
    }
}
