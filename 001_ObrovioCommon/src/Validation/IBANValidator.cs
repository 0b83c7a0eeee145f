/*
 * Checks an IBAN string in four steps. Separators are stripped, and a missing country prefix is
 * replaced by a default. The length is then compared with a per-country table. Finally the first
 * four characters are moved to the end, letters are turned into two-digit numbers, and the result
 * must leave a remainder of 1 modulo 97. The country table is built once by the static constructor
 * and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Numerics;

namespace Obrovio.Common.Validation
{
    public static class IBANValidator
    {
        static IBANValidator()
        {
            _ibanCountries = new Dictionary<string, int>(60);
            FillIBANCountries(_ibanCountries);
        }

        private readonly static Dictionary<string, int> _ibanCountries;
        private const string C_DefaultCountry = "PL";

        /// <summary>
        /// Uses Dictionary.Add, so filling a dictionary that already holds any of these codes
        /// throws ArgumentException; the static constructor passes an empty one. Each value is the
        /// full expected length, with the country code and check digits included.
        /// </summary>
        public static void FillIBANCountries(Dictionary<string, int> _ibanCountries)
        {
            _ibanCountries.Add("AD", 24);
            _ibanCountries.Add("AE", 23);
            _ibanCountries.Add("AL", 28);
            _ibanCountries.Add("AT", 20);
            _ibanCountries.Add("AZ", 28);
            _ibanCountries.Add("BA", 20);
            _ibanCountries.Add("BE", 16);
            _ibanCountries.Add("BG", 22);
            _ibanCountries.Add("BH", 22);
            _ibanCountries.Add("BR", 29);
            _ibanCountries.Add("BY", 28);
            _ibanCountries.Add("CH", 21);
            _ibanCountries.Add("CR", 22);
            _ibanCountries.Add("CY", 28);
            _ibanCountries.Add("CZ", 24);
            _ibanCountries.Add("DE", 22);
            _ibanCountries.Add("DK", 18);
            _ibanCountries.Add("DO", 28);
            _ibanCountries.Add("EE", 20);
            _ibanCountries.Add("EG", 29);
            _ibanCountries.Add("ES", 24);
            _ibanCountries.Add("FI", 18);
            _ibanCountries.Add("FR", 27);
            _ibanCountries.Add("FO", 18);
            _ibanCountries.Add("GB", 22);
            _ibanCountries.Add("GE", 22);
            _ibanCountries.Add("GI", 23);
            _ibanCountries.Add("GR", 27);
            _ibanCountries.Add("GL", 18);
            _ibanCountries.Add("GT", 28);
            _ibanCountries.Add("HR", 21);
            _ibanCountries.Add("HU", 28);
            _ibanCountries.Add("IE", 22);
            _ibanCountries.Add("IL", 23);
            _ibanCountries.Add("IQ", 23);
            _ibanCountries.Add("IS", 26);
            _ibanCountries.Add("IT", 27);
            _ibanCountries.Add("JO", 30);
            _ibanCountries.Add("KW", 30);
            _ibanCountries.Add("KZ", 20);
            _ibanCountries.Add("LB", 28);
            _ibanCountries.Add("LC", 32);
            _ibanCountries.Add("LI", 21);
            _ibanCountries.Add("LT", 20);
            _ibanCountries.Add("LU", 20);
            _ibanCountries.Add("LV", 21);
            _ibanCountries.Add("MC", 27);
            _ibanCountries.Add("MD", 24);
            _ibanCountries.Add("ME", 22);
            _ibanCountries.Add("MK", 19);
            _ibanCountries.Add("MR", 27);
            _ibanCountries.Add("MT", 31);
            _ibanCountries.Add("MU", 30);
            _ibanCountries.Add("NL", 18);
            _ibanCountries.Add("NO", 15);
            _ibanCountries.Add("PK", 24);
            _ibanCountries.Add(C_DefaultCountry, 28);
            _ibanCountries.Add("PS", 29);
            _ibanCountries.Add("PT", 25);
            _ibanCountries.Add("QA", 29);
            _ibanCountries.Add("RO", 24);
            _ibanCountries.Add("RS", 22);
            _ibanCountries.Add("SA", 24);
            _ibanCountries.Add("SC", 31);
            _ibanCountries.Add("SE", 24);
            _ibanCountries.Add("SI", 19);
            _ibanCountries.Add("SK", 24);
            _ibanCountries.Add("SM", 27);
            _ibanCountries.Add("ST", 25);
            _ibanCountries.Add("SV", 28);
            _ibanCountries.Add("TL", 23);
            _ibanCountries.Add("TN", 24);
            _ibanCountries.Add("TR", 26);
            _ibanCountries.Add("UA", 29);
            _ibanCountries.Add("VA", 22);
            _ibanCountries.Add("VG", 24);
            _ibanCountries.Add("XK", 20);

            _ibanCountries.Add("DZ", 26);
            _ibanCountries.Add("AO", 25);
            _ibanCountries.Add("BJ", 28);
            _ibanCountries.Add("BF", 28);
            _ibanCountries.Add("BI", 16);
            _ibanCountries.Add("CM", 27);
            _ibanCountries.Add("CV", 25);
            _ibanCountries.Add("CF", 27);
            _ibanCountries.Add("TD", 27);
            _ibanCountries.Add("KM", 27);
            _ibanCountries.Add("CG", 27);
            _ibanCountries.Add("DJ", 27);
            _ibanCountries.Add("GQ", 27);
            _ibanCountries.Add("GA", 27);
            _ibanCountries.Add("GW", 25);
            _ibanCountries.Add("HN", 28);
            _ibanCountries.Add("IR", 26);
            _ibanCountries.Add("CI", 28);
            _ibanCountries.Add("MG", 27);
            _ibanCountries.Add("ML", 28);
            _ibanCountries.Add("MA", 28);
            _ibanCountries.Add("MZ", 25);
            _ibanCountries.Add("NI", 32);
            _ibanCountries.Add("NE", 28);
            _ibanCountries.Add("SN", 28);
            _ibanCountries.Add("TG", 28);
        }

        /// <summary>
        /// Removes every occurrence of each given character, one Replace pass per character.
        /// </summary>
        internal static string RemoveChars(string str, char[] charsToRemove)
        {
            foreach (var charToRemove in charsToRemove)
                str = str.Replace(charToRemove.ToString(), string.Empty);

            return str;
        }

        //http://en.wikipedia.org/wiki/International_Bank_Account_Number
        public static bool EvaluateIsValid(string iban,string DefaultCountry = C_DefaultCountry)
        {
            BigUIntNumber ii;
            // Modulus of the IBAN check; a valid number leaves remainder 1.
            uint ll = 97;
            int j;
            string cc;
            int len;

            char[] characters = new char[] { '-', '.', ' ' };

            // Length is tested before separators are removed, so a short number padded with spaces
            // or dashes to 12 characters passes here and is rejected later by the length table. A
            // null iban throws here.
            if (iban.Length < 12)
                return false;

            iban = RemoveChars(iban, characters);
            iban = iban.ToUpperInvariant();

            // If removing separators leaves fewer than two characters, Substring throws
            // ArgumentOutOfRangeException.
            cc = iban.Substring(0, 2);
            if (_ibanCountries.ContainsKey(cc))
            {
                len = _ibanCountries[cc];
            }
            else
            {
                // An unknown prefix means the number is taken as lacking its country code: with
                // the default PL, a 26-character input becomes 28 characters long. A default
                // country missing from the table throws KeyNotFoundException.
                len = _ibanCountries[DefaultCountry];
                iban = DefaultCountry + iban;
            }

            if (iban.Length != len)
                return false;

            // Example: "PL61" followed by 24 digits becomes the 24 digits followed by "PL61".
            iban = iban.Remove(0, 4) + iban.Substring(0, 4);

            for (int i = 0; i < iban.Length; i++)
            {
                // Digits stay as they are. A letter replaced by two digits lengthens the string,
                // and the next iteration reaches the second inserted digit and skips it.
                if (char.IsDigit(iban[i]))
                    continue;

                // A character that is neither a digit nor a letter A to Z makes the number invalid.
                for (j = 0; j < LettersWithNumbers.Letters.Length; j++)
                {
                    if (LettersWithNumbers.Letters[j] != iban[i])
                        continue;

                    iban = iban.Remove(i, 1);
                    iban = iban.Insert(i, LettersWithNumbers.NumbersForLetters[j].ToString());

                    break;
                }

                // j reaches the end only when no letter matched, so any other character rejects
                // the number; lowercase letters were already upper-cased. Example: P becomes 25
                // and L becomes 21, so "PL61" ends as "252161".
                if (j == LettersWithNumbers.Letters.Length)
                    return false;
            }

            // The whole digit string, which can exceed 30 digits, is parsed as one large number
            // before the remainder by 97 is taken.
            ii = new BigUIntNumber(iban);
            ii = (BigUIntNumber)(ii % (BigInteger)ll);
            return ii == 1;
        }

        public static bool ContainsCountry(string countryCode)
        {
            // Lookup uses the dictionary's default case-sensitive comparer, so codes must be
            // upper-case to match.
            return _ibanCountries.ContainsKey(countryCode);
        }
    }
}
