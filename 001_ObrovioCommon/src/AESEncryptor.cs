/*
 * Encrypts and decrypts with Rijndael in CBC mode. The key comes from PasswordDeriveBytes, built
 * from the passphrase, salt, hash algorithm name and iteration count, and the ciphertext is
 * carried as Base64 text. The string overloads only encode or decode text with the caller's
 * Encoding and then call the byte methods. Decryption succeeds only with the same parameters used
 * to encrypt, including the Encoding, which also turns the salt into bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Obrovio.Common
{
	public static class AESEncryptor
	{
		public static string Encrypt(string value, string key, string salt, string hashAlgorithm, int passwordIterations,
		                             string initVector, int keySize,
		                             Encoding encoding)
		{
			return EncryptBytes(encoding.GetBytes(value), key, salt, hashAlgorithm, passwordIterations, initVector, keySize, encoding);
		}

		public static string EncryptBytes(byte[] bytes, string key, string salt, string hashAlgorithm, int passwordIterations,
		                                  string initVector, int keySize, Encoding encoding)
		{
			PasswordDeriveBytes password = new PasswordDeriveBytes(key, encoding.GetBytes(salt), hashAlgorithm,
			                                                       passwordIterations);
			RijndaelManaged rijn = new RijndaelManaged();
			rijn.Mode = CipherMode.CBC;
			// The key is the first keySize/8 derived bytes, so 256 gives a 32-byte key. The IV is
			// the ASCII bytes of initVector and must match the block size, 16 bytes by default.
			using (ICryptoTransform encryptor = rijn.CreateEncryptor(
				password.GetBytes(keySize/8),
				new ASCIIEncoding().GetBytes(initVector)))
			{
				using (MemoryStream ms = new MemoryStream())
				using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
				{
					cs.Write(bytes, 0, bytes.Length);
					// FlushFinalBlock writes the padded last block before the buffer is read;
					// without it ToArray would miss the end of the ciphertext.
					cs.FlushFinalBlock();
					byte[] encryptedBytes = ms.ToArray();
					return Convert.ToBase64String(encryptedBytes);
				}
			}
		}

		public static string Decrypt(string value, string key, string salt, string hashAlgorithm, int passwordIterations,
		                             string initVector, int keySize,
		                             Encoding encoding)
		{
			return encoding.GetString(DecryptBytes(value, key, salt, hashAlgorithm, passwordIterations, initVector, keySize, encoding));
		}

		public static byte[] DecryptBytes(string value, string key, string salt, string hashAlgorithm, int passwordIterations,
		                                  string initVector, int keySize, Encoding encoding)
		{
			PasswordDeriveBytes password = new PasswordDeriveBytes(key, encoding.GetBytes(salt), hashAlgorithm,
			                                                       passwordIterations);
			RijndaelManaged rijn = new RijndaelManaged();
			rijn.Mode = CipherMode.CBC;
			using (ICryptoTransform decryptor = rijn.CreateDecryptor(
				password.GetBytes(keySize/8),
				new ASCIIEncoding().GetBytes(initVector)))
			{
				byte[] decodedBytes = Convert.FromBase64String(value);
				using (MemoryStream ms = new MemoryStream(decodedBytes))
				using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
				using (MemoryStream mso = new MemoryStream())
				{
					// Reading through the CryptoStream decrypts and strips padding; a wrong key or
					// IV usually surfaces here as a CryptographicException.
					cs.CopyTo(mso);
					return mso.ToArray();
				}
			}
		}
	}
}
