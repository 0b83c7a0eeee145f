/*
 * Opens attachment files for reading. PathExists changes the alternate directory separator into
 * the platform's main one before checking. GetFileStream opens the path as given, read-only and
 * with shared reads.
 */
using System.IO;

namespace Obrovio.Common.Mail
{
    public class AttachmentProvider : IAttachmentProvider
    {
        public bool PathExists(string virtualPathOrPhysicalPath)
        {
            virtualPathOrPhysicalPath = virtualPathOrPhysicalPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

            return File.Exists(virtualPathOrPhysicalPath);
        }

        public Stream GetFileStream(string virtualPathOrPhysicalPath)
        {
            return new FileStream(GetSafePath(virtualPathOrPhysicalPath), FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// Returns the path unchanged unless it is null or empty; in that case it returns an empty
        /// string.
        /// </summary>
        private string GetSafePath(string virtualPathOrPhysicalPath)
        {
            if (!string.IsNullOrEmpty(virtualPathOrPhysicalPath))
                return virtualPathOrPhysicalPath;

            return string.Empty;
        }
    }
}
