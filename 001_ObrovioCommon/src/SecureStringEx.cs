/*
 * Copies a SecureString's characters into an ordinary managed string through a temporary unmanaged
 * Unicode buffer.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;

namespace Obrovio.Common {
public static class SecureStringEx {
        public static string ConvertToUnsecureString(this SecureString securePassword) {
            if (securePassword == null)
                throw new ArgumentNullException("securePassword");

            IntPtr unmanagedString = IntPtr.Zero;
            try {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return Marshal.PtrToStringUni(unmanagedString);
            } finally {
                // Runs on success and on failure, zeroing the unmanaged copy before freeing it.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }
    }
}
