/*
 * Opens attachment files and checks that they exist; both methods accept either a virtual or a
 * physical path.
 */
using System.IO;

namespace Obrovio.Common.Mail
{
    public interface IAttachmentProvider
    {
        Stream GetFileStream(string virtualPathOrPhysicalPath);

        bool PathExists(string virtualPathOrPhysicalPath);
    }
}
