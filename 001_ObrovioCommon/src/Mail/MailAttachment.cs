using System;
using System.IO;

namespace Obrovio.Common.Mail
{
    /// <summary>
    /// An attachment is backed by either a file path or a stream. Disposing it closes the stream
    /// and can delete the file.
    /// </summary>
    public class MailAttachment : IDisposable
    {
        #region Public fields

        public Stream Stream;
        public string FileName;
        public Guid AttachmentId = Guid.NewGuid();
        public string Name;
        public string Type;
        public bool IsInternalContent;
        public string BodyReplacementTag;
        public Guid MessageId;
        public bool DeleteFileOnSend;
        #endregion

        #region Constructor

        /// <summary>
        /// Creates new instance of <see cref="MailAttachment"/> class.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="name">Attachment name in the mail.</param>
        /// <param name="type">Attachment type.</param>
        /// <param name="isInternalContent">Determines whether file is internal content or not.</param>
        /// <param name="bodyReplacementTag">Attachment tag used instead of attachment url.</param>
        public MailAttachment(string fileName, string name, string type, bool isInternalContent, string bodyReplacementTag)
        {
            // The file must exist when the attachment is created; a missing file throws here
            // rather than at send time.
            if(!Singleton<EMailsManager>.Instance.AttachmentProvider.PathExists(fileName))
                throw new FileNotFoundException(string.Format("File not found: {0}", fileName), fileName);

            FileName = fileName;
            IsInternalContent = isInternalContent;
            BodyReplacementTag = bodyReplacementTag;
            Stream = null;
            Type = type;
            Name = name;
        }

        /// <summary>
        /// Creates new instance of <see cref="MailAttachment"/> class.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="name">Attachment name in the mail.</param>
        /// <param name="type">Attachment type.</param>
        /// <param name="isInternalContent">Determines whether file is internal content or not.</param>
        public MailAttachment(string fileName, string name, string type, bool isInternalContent)
        {
            if(!Singleton<EMailsManager>.Instance.AttachmentProvider.PathExists(fileName))
                throw new FileNotFoundException(string.Format("File not found: {0}", fileName), fileName);

            FileName = fileName;
            IsInternalContent = isInternalContent;
            BodyReplacementTag = string.Empty;
            Stream = null;
            Type = type;
            Name = name;
        }

        /// <summary>
        /// Creates new instance of <see cref="MailAttachment"/> class.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="name">Attachment name in the mail.</param>
        /// <param name="type">Attachment type.</param>
        public MailAttachment(string fileName, string name, string type)
        {
            if(!Singleton<EMailsManager>.Instance.AttachmentProvider.PathExists(fileName))
                throw new FileNotFoundException(string.Format("File not found: {0}", fileName), fileName);

            FileName = fileName;
            IsInternalContent = false;
            BodyReplacementTag = string.Empty;
            Stream = null;
            Type = type;
            Name = name;
        }

        /// <summary>
        /// Creates new instance of <see cref="MailAttachment"/> class.
        /// </summary>
        /// <param name="stream">Stream.</param>
        /// <param name="name">Attachment name in the mail.</param>
        /// <param name="type">Attachment type.</param>
        /// <param name="isInternalContent">Determines whether file is internal content or not.</param>
        /// <param name="bodyReplacementTag">Attachment tag used instead of attachment url.</param>
        public MailAttachment(Stream stream, string name, string type, bool isInternalContent, string bodyReplacementTag)
        {
            // The stream is owned by the attachment from here on and is disposed by Dispose.
            Stream = stream;
            FileName = string.Empty;
            IsInternalContent = isInternalContent;
            BodyReplacementTag = bodyReplacementTag;
            Type = type;
            Name = name;
        }

        /// <summary>
        /// Creates new instance of <see cref="MailAttachment"/> class.
        /// </summary>
        /// <param name="stream">Stream.</param>
        /// <param name="name">Attachment name in the mail.</param>
        /// <param name="type">Attachment type.</param>
        /// <param name="isInternalContent">Determines whether file is internal content or not.</param>
        public MailAttachment(Stream stream, string name, string type, bool isInternalContent)
        {
            Stream = stream;
            FileName = string.Empty;
            IsInternalContent = isInternalContent;
            BodyReplacementTag = string.Empty;
            Type = type;
            Name = name;
        }

        /// <summary>
        /// Creates new instance of <see cref="MailAttachment"/> class.
        /// </summary>
        /// <param name="stream">Stream.</param>
        /// <param name="name">Attachment name in the mail.</param>
        /// <param name="type">Attachment type.</param>
        public MailAttachment(Stream stream, string name, string type)
        {
            Stream = stream;
            FileName = string.Empty;
            IsInternalContent = false;
            BodyReplacementTag = string.Empty;
            Type = type;
            Name = name;
        }
        #endregion

        #region Private methods

        private void CreateStreamIfNecessary()
        {
            // The file is opened lazily on first content access and stays open until Dispose.
            if(Stream == null && Singleton<EMailsManager>.Instance.AttachmentProvider.PathExists(FileName))
                Stream = Singleton<EMailsManager>.Instance.AttachmentProvider.GetFileStream(FileName);
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Reads the whole stream into memory from the start and rewinds it afterwards, so the
        /// content can be read again. The stream must be seekable.
        /// </summary>
        public byte[] Content
        {
            get
            {
                try
                {
                    CreateStreamIfNecessary();
                    if(Stream == null) return null;
                    Stream.Position = 0;
                    byte[] bytes = new byte[Stream.Length];
                    // A single Read call is relied on to fill the buffer, and lengths above
                    // int.MaxValue do not fit the cast.
                    Stream.Read(bytes, 0, (int)Stream.Length);
                    return bytes;
                }
                finally
                {
                    if(Stream != null) Stream.Position = 0;
                }
            }
        }

        internal string FileNameForAttachment
        {
            // The display name takes precedence over the file's own name.
            get { if(!string.IsNullOrEmpty(Name)) return Name; else return Path.GetFileName(FileName); }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // The stream is closed first, so the file is no longer in use when it is deleted.
            // Errors are ignored so that disposal continues.
            if(Stream != null)
            {
                try { Stream.Dispose(); Stream = null; }
                catch { }
            }
            if(DeleteFileOnSend && !string.IsNullOrEmpty(FileName))
            {
                try { if(Singleton<EMailsManager>.Instance.AttachmentProvider.PathExists(FileName)) File.Delete(FileName); }
                catch { }
            }
        }
        #endregion
    }
}
