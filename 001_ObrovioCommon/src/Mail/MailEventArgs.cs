/*
 * Event data carrying a Mail and a Cancel flag; Cancel starts as false and handlers can set it.
 */
using System;

namespace Obrovio.Common.Mail
{
    public class MailEventArgs : EventArgs
    {
        #region Public fields

        public Mail Mail { get; set; }
        public bool Cancel { get; set; }
        #endregion

        #region Constructor

        public MailEventArgs(Mail mail)
        {
            this.Mail = mail;
            Cancel = false;
        }
        #endregion
    }
}
