/*
 * Replaces Polish diacritic letters with their plain base letters, one character for one
 * character, so the result keeps the input's length.
 */
namespace Evvitor.Extensions
{
    public static class StringEx
    {
        public static string ReplacePolishCharacters(this string input)
        {
            // Null, empty and whitespace-only input is returned unchanged, so a null input yields
            // null rather than an exception.
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }

            char[] charArray = input.ToCharArray();
            for (int i = 0; i < charArray.Length; i++)
            {
                charArray[i] = GetNormalizedPolishChar(charArray[i]);
            }

            return new string(charArray);
        }

        /// <summary>
        /// Maps the 18 precomposed Polish letters and keeps their case; for example "Łódź" becomes
        /// "Lodz". Any other character, including a separate combining accent, is returned as is.
        /// </summary>
        private static char GetNormalizedPolishChar(char polishChar)
        {
            switch (polishChar)
            {
                case 'ą': return 'a';
                case 'Ą': return 'A';
                case 'ć': return 'c';
                case 'Ć': return 'C';
                case 'ę': return 'e';
                case 'Ę': return 'E';
                case 'ł': return 'l';
                case 'Ł': return 'L';
                case 'ń': return 'n';
                case 'Ń': return 'N';
                case 'ó': return 'o';
                case 'Ó': return 'O';
                case 'ś': return 's';
                case 'Ś': return 'S';
                case 'ź':
                case 'ż': return 'z';
                case 'Ź':
                case 'Ż': return 'Z';
                default: return polishChar;
            }
        }
    }
}
