#region Uses

using System;
using System.Linq;
using System.Security;
using System.Text;

#endregion

namespace Obrovio.Common
{
    /// <summary>
    ///   String extensions
    /// </summary>
    public static class StringEx
    {
        #region Methods

        /// <summary>
        ///   Indicates whether specified string constains the specified string
        /// </summary>
        /// <param name = "thisString"></param>
        /// <param name = "stringComparison"></param>
        /// <param name = "value"></param>
        /// <returns></returns>
        public static bool Contains(this string thisString, StringComparison stringComparison, string value)
        {
            // An empty or null source always yields false, even when value is empty; a null value
            // with a non-empty source throws from IndexOf.
            return !string.IsNullOrEmpty(thisString) ? thisString.IndexOf(value, stringComparison) >= 0 : false;
        }


        /// <summary>
        ///   Indicates whether specified string constains any of the specified strings indicated in array
        /// </summary>
        /// <param name = "thisString"></param>
        /// <param name = "stringComparison"></param>
        /// <param name = "values"></param>
        /// <returns></returns>
        public static bool Contains(this string thisString, StringComparison stringComparison, params string[] values)
        {
            // Returns false for a null or empty source and for a null or empty values array; a
            // null entry inside values throws from IndexOf.
            if (!string.IsNullOrEmpty(thisString) && values != null && values.Count() > 0)
            {
                foreach (var value in values)
                    if (thisString.IndexOf(value, stringComparison) >= 0)
                        return true;
            }


            return false;
        }


        /// <summary>
        ///   Parses string and returns SecureString
        /// </summary>
        /// <param name = "password"></param>
        /// <param name = "readOnly"> </param>
        /// <returns></returns>
        public static SecureString ConvertToSecureString(this string password, bool readOnly = false)
        {
            // Null is rejected rather than turned into an empty SecureString, so callers cannot
            // silently store an empty secret.
            if (password == null)
                throw new ArgumentNullException("password");

            var securePassword = new SecureString();


            foreach (var c in password)
                securePassword.AppendChar(c);

            // Once read-only, the returned SecureString cannot be appended to or cleared by the
            // caller.
            if (readOnly)
                securePassword.MakeReadOnly();

            return securePassword;
          
        }


        /// <summary>
        ///   Implementation of Left method
        /// </summary>
        /// <param name = "thisString"></param>
        /// <param name = "length"></param>
        /// <returns></returns>
        public static string Left(this string thisString, int length)
        {
            // Null or zero length gives an empty string; a negative length falls through to the
            // final empty result.
            if (length == 0 || thisString == null)
                return string.Empty;

            // A length at or past the end returns the same instance, e.g. "abc".Left(5) is "abc".
            if (length >= thisString.Length)
                return thisString;
            if (length > 0)
                return thisString.Substring(0, length);

            return string.Empty;
        }


        /// <summary>
        ///   Implmentaiton of Right method
        /// </summary>
        /// <param name = "thisString"></param>
        /// <param name = "length"></param>
        /// <returns></returns>
        public static string Right(this string thisString, int length)
        {
            // Null, zero or negative length gives an empty string, so Substring below never sees a
            // negative count.
            if (length == 0 || thisString == null || length < 0)
                return string.Empty;

            var sourceStringLength = thisString.Length;


            if (length >= sourceStringLength)
                return thisString;

            // Takes the tail, e.g. "abcdef".Right(2) starts at 6 - 2 = 4 and gives "ef".
            return thisString.Substring(sourceStringLength - length, length);
        }


        /// <summary>
        ///   Indicates whether string is nummeric
        /// </summary>
        /// <returns></returns>
        public static bool IsNummeric(this string thisString)
        {
            // Char.IsNumber accepts any Unicode numeric character, not just 0 to 9, so the text
            // may still fail integer parsing.
            if (!string.IsNullOrEmpty(thisString) && thisString.Length > 0)
            {
                for (var i = 0; i < thisString.Length; i++)
                    if (!Char.IsNumber(thisString[i]))
                        return false;

                return true;
            }

            return false;
        }


        /// <summary>
        ///   Wrapps the string within quotes of any kind and makes it ready for embedding in SQL query.
        /// </summary>
        /// <param name = "thisString"></param>
        /// <returns></returns>
        public static string SqlQuote(this string thisString)
        {
            // Doubling each apostrophe keeps it inside the N'...' literal, e.g. O'Neil becomes
            // N'O''Neil'.
            if (!string.IsNullOrEmpty(thisString))
                return "N'" + thisString.Replace("'", "''") + "'";
            // Null maps to the SQL keyword NULL, while an empty string maps to an empty Unicode
            // literal.
            return thisString == null ? "NULL" : "N''";
        }


        /// <summary>
        ///   Returns the specified string with specified length of white spaces if String is empty. If string's length is higher or equal to the specified lenght it will not be changed. Otherwise retrurns String with white spaces to match lenght.
        /// </summary>
        /// <returns></returns>
        public static string ToFixedLength(this string thisString, int length, char emptyChar = ' ')
        {
            // A zero or negative length gives an empty string; a null input throws at the length
            // check below.
            if (length > 0)
            {
                if (thisString.Length == 0)
                    return new string(emptyChar, length);

                if (thisString.Length < length)
                {
                    var count = length - thisString.Length;
                    // Pads on the right, e.g. "ab" to length 5 gives "ab" followed by three fill
                    // characters.
                    return thisString + new string(emptyChar, count);
                }

                return thisString.Left(length);
            }

            return string.Empty;
        }


        /// <summary>
        ///   Serializes simple string to HexString.
        /// </summary>
        /// <param name = "str"></param>
        /// <returns></returns>
        public static string ToHexString(this string str)
        {
            var sb = new StringBuilder();

            // UTF-16 little-endian gives two bytes per char, so "A" becomes "4100"; FromHexString
            // relies on the same encoding.
            var bytes = Encoding.Unicode.GetBytes(str);
            foreach (var t in bytes)
                sb.Append(t.ToString("X2"));

            return sb.ToString();
        }


        /// <summary>
        ///   Parses Hex string and retrives regular readable string.
        /// </summary>
        /// <param name = "hexString"></param>
        /// <returns></returns>
        public static string FromHexString(this string hexString)
        {
            // An odd trailing hex digit is dropped by the integer division instead of raising an
            // error.
            var bytes = new byte[hexString.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }

            return Encoding.Unicode.GetString(bytes);
        }


        /// <summary>
        ///   Parses hex string into an array of bytes.
        /// </summary>
        /// <param name = "hex"></param>
        /// <returns></returns>
        public static byte[] ToByteArrayFromHexString(this string hex)
        {
            // Unlike FromHexString, odd or empty input is rejected up front so no digit is
            // silently dropped.
            if (string.IsNullOrEmpty(hex) || hex.Length % 2 != 0)
                throw new ArgumentException("The hex string must not be null and must have an even length.");

            var arr = new byte[hex.Length / 2];

            for (var i = 0; i < hex.Length; i += 2)
            {
                arr[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }

            return arr;
        }


        /// <summary>
        ///   Checks whether strings in array are unique.
        /// </summary>
        /// <param name = "collection"></param>
        /// <returns></returns>
        public static bool IsUnique(this string[] collection)
        {
            // Compares every pair, so cost grows with the square of the array size; a null array
            // throws.
            var totalCount = collection.Length;

            for (var i = 0; i < totalCount; i++)
            {
                for (var j = i + 1; j < totalCount; j++)
                {
                    if (collection[i] == collection[j])
                        return false;
                }
            }

            return true;
        }


        /// <summary>
        ///   Checks whether strings in array are unique.
        /// </summary>
        /// <param name = "collection"></param>
        /// <param name = "stringComparison"> </param>
        /// <returns></returns>
        public static bool IsUnique(this string[] collection, StringComparison stringComparison)
        {
            // Same pairwise check as the overload above, but equality follows the given
            // comparison, e.g. ignoring case.
            var totalCount = collection.Length;

            for (var i = 0; i < totalCount; i++)
            {
                for (var j = i + 1; j < totalCount; j++)
                {
                    if (string.Compare(collection[i], collection[j], stringComparison) == 0)
                        return false;
                }
            }

            return true;
        }

        #endregion
    }
}
