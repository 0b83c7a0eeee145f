/*
 * Converts text to and from Base64 using UTF-8 bytes, so DecodeFrom64 reverses EncodeTo64 for any
 * string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Obrovio.Common
{
    public static class Base64
    {
        public static string EncodeTo64(string toEncode) {
            var toEncodeAsBytes = System.Text.Encoding.UTF8.GetBytes(toEncode);
            var returnValue = System.Convert.ToBase64String(toEncodeAsBytes);
            return returnValue;
        }

        public static string DecodeFrom64(string encodedData) {
            // Input that is not valid Base64 throws FormatException.
            var encodedDataAsBytes = System.Convert.FromBase64String(encodedData);
            var returnValue = System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
            return returnValue;
        }
    } }
