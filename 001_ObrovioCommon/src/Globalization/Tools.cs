/*
 * Strips accents from text either by a code-page round trip or by Unicode decomposition.
 */
using System.Text;

namespace Obrovio.Common.Globalization
{
    public static class Tools
    {
        public static string RemoveAccents(string s)
        {
            // Bytes above 127 from code page 1251 are not ASCII and decode as '?'.
            byte[] asciiEquivalents = Encoding.GetEncoding(1251).GetBytes(s);
            return Encoding.ASCII.GetString(asciiEquivalents);
        }

        public static string RemoveDiacritics(string s)
        {
            // FormD splits "é" into "e" and a combining accent, which the loop drops. Letters with
            // no decomposition, such as "ł", stay.
            string normalized = s.Normalize(NormalizationForm.FormD);

            var sb = new StringBuilder();

            for (int i = 0; i < normalized.Length; i++)
            {
                char c = normalized[i];
                if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }

            return sb.ToString();
        }
    }
}
