/*
 * Supplies a process-wide key, as bytes and as a UTF-8 string, that OAuthToken uses to encrypt and
 * decrypt tokens when a client has no shared secret. The key is read lazily on the first access of
 * MachineKeyBytes. It comes first from the decryptionKey attribute of the machineKey element in
 * web.config in the application base directory. If that yields nothing, it comes from a native
 * call into the ASP.NET engine library chosen by process bitness. Failures on either path are
 * logged through the audit manager instead of thrown.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml;

using Obrovio.Common.Security.Auditing;

namespace Obrovio.Common.Security.OAuth
{
    internal class MachineKeyCrypto : IAuditable
    {
        /// <summary>
        /// Function number passed as iFunction to EcbCallISAPI when asking for generated keys.
        /// </summary>
        private const int C_GetAutogenKeys = 4;

        /// <summary>
        /// Cached key. It is null until a read of MachineKeyBytes succeeds, and stays null if both
        /// sources return null, so the next read tries again.
        /// </summary>
        private volatile byte[] machineKeyBytes;

        /// <summary>
        /// Two bindings to the same entry point, one per framework folder. GetDynamicMachineKey
        /// picks between them with Environment.Is64BitProcess, because a process can only load a
        /// native library that matches its bitness.
        /// </summary>
        [DllImport(@"C:\Windows\Microsoft.NET\Framework64\v4.0.30319\webengine4.dll", EntryPoint = "EcbCallISAPI")]
        internal static extern int EcbCallISAPIx64(
          IntPtr pECB,
          int iFunction,
          byte[] bufferIn,
          int sizeIn,
          byte[] bufferOut,
          int sizeOut
          );

        [DllImport(@"C:\Windows\Microsoft.NET\Framework\v4.0.30319\webengine4.dll", EntryPoint = "EcbCallISAPI")]
        internal static extern int EcbCallISAPIx86(
          IntPtr pECB,
          int iFunction,
          byte[] bufferIn,
          int sizeIn,
          byte[] bufferOut,
          int sizeOut
          );

        private byte[] GetDynamicMachineKey()
        {
            // Both buffers are 1024 bytes, and the whole chosen buffer is returned, so the dynamic
            // key is 1024 bytes whichever way the call goes.
            byte[] inData = new byte[1024];
            byte[] outData = new byte[1024];
            try
            {
                using (RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider())
                {
                    provider.GetBytes(inData);
                }

                // Success means the native call returned exactly 1. Any other value counts as
                // failure.
                bool worked =
                  (Environment.Is64BitProcess
                  ? EcbCallISAPIx64(IntPtr.Zero, C_GetAutogenKeys, inData, inData.Length, outData, outData.Length)
                  : EcbCallISAPIx86(IntPtr.Zero, C_GetAutogenKeys, inData, inData.Length, outData, outData.Length)
                  ) == 1;

                if (!worked)
                {
                    var ae = ApplicationContext.Current.AuditManager.Create(this, "Dynamic Machine Key", "Dynamic machine key is being used. You may experience decription errors after application restart. Set up master key in config file to avoid decription problems between application restarts.", AuditType.Warning);
                    ApplicationContext.Current.AuditManager.LogEntry(ae);
                }

                // On failure the random input bytes become the key. The key then differs on every
                // process start, so tokens encrypted before a restart no longer decrypt, which is
                // what the warning above reports.
                return worked ? outData : inData;
            }
            catch (Exception ex)
            {
                ApplicationContext.Current.AuditManager.LogException(ex, this);
                // Returning null leaves machineKeyBytes null, so MachineKeyBytes tries again on
                // its next read.
                return null;
            }
        }

        /// <summary>
        /// Returns null when there is no file, no machineKey element, a blank decryptionKey, or one
        /// starting with "autogenerate" in any case. Each of these sends MachineKeyBytes on to the
        /// dynamic key.
        /// </summary>
        private byte[] GetMachineKeyBytesFromWebConfig()
        {
            try
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "web.config");
                if (File.Exists(path))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(path);
                    var machineKey = doc.SelectSingleNode(@"/configuration/system.web/machineKey");
                    if (machineKey != null)
                    {
                        string decryptionKey = machineKey.Attributes["decryptionKey"]?.Value;
                        if (string.IsNullOrWhiteSpace(decryptionKey) || decryptionKey.StartsWith("autogenerate", StringComparison.InvariantCultureIgnoreCase))
                        {
                            return null;
                        }

                        // The attribute is read as hex text. For example, "0A1B" gives the two
                        // bytes 0x0A and 0x1B.
                        return StringEx.ToByteArrayFromHexString(decryptionKey);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from loading or parsing the file is logged and treated as no key.
                ApplicationContext.Current.AuditManager.LogException(ex, this);
                return null;
            }
            return null;
        }

        internal byte[] MachineKeyBytes
        {
            get
            {
                // The web.config key takes priority. The dynamic key is tried only when reading
                // web.config returns null.
                if (machineKeyBytes == null)
                {
                    machineKeyBytes = GetMachineKeyBytesFromWebConfig();
                    if (machineKeyBytes == null)
                        machineKeyBytes = GetDynamicMachineKey();

                }
                return machineKeyBytes;
            }
        }

        internal string MachineKey
        {
            // EncryptBytes and DecryptBytes on the membership provider take the key as a string,
            // so the raw bytes are decoded as UTF-8. The same bytes always give the same string.
            get { return System.Text.Encoding.UTF8.GetString(MachineKeyBytes); }
        }

        #region IAuditable

        /// <summary>
        /// Audit entries from this class carry its type name, with empty id and description labels.
        /// </summary>
        string IAuditable.AuditSourceName
        {
            get { return GetType().Name; }
        }

        string IAuditable.ItemID_Name
        {
            get { return string.Empty; }
        }

        string IAuditable.ItemName_Description
        {
            get { return string.Empty; }
        }

        #endregion
    }
}
