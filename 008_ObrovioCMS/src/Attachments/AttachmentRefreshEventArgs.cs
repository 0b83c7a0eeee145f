using Obrovio.CMS.Settings;
using System;
using System.Collections.Generic;

namespace Obrovio.CMS.Attachments
{
    /// <summary>
    /// Represents attachment refresh event arguments
    /// </summary>
    public class AttachmentRefreshEventArgs : EventArgs
    {
        /// <summary>
        /// Id's of refreshed attachments
        /// </summary>
        public List<int> RefreshedAttachments { get; private set; }

        /// <summary>
        /// Creates new instance of <see cref="AttachmentRefreshEventArgs"/>
        /// </summary>
        internal AttachmentRefreshEventArgs()
        {
            // The list starts empty, so handlers can enumerate it without a null check even when
            // nothing was refreshed. The setter is private, but callers can still add to or clear
            // the list itself.
            RefreshedAttachments = new List<int>();
        }
    }
}
