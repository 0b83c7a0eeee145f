/*
 * Static settings holder with a private key prefix and an Init method whose body is empty.
 */
namespace Obrovio.Common.Mail
{
    public static class EMailsSettings
    {
        #region Constants

        private const string Prefix = "EMails.";
        #endregion

        internal static void Init()
        {
        }
    }
}
