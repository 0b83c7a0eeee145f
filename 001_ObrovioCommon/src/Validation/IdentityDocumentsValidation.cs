/*
 * Checks a nine-character document number. The last six characters must be digits, and a weighted
 * sum over all nine characters, taken modulo 10, must equal the fourth character.
 */
using System.Linq;

namespace Obrovio.Common.Validation
{
    public static class IdentityDocumentsValidation
    {
        public static bool EvaluateIsValid(string id)
        {
            if (string.IsNullOrEmpty(id))
                return false;

            if (id.Length != 9)
                return false;

            id = id.ToUpper();

            if (id.Substring(3, 6).Any(c => !char.IsDigit(c)))
                return false;

            return ConfirmCheckSum(id);
        }

        private static bool ConfirmCheckSum(string id)
        {
            // Weight 0 keeps the fourth character, the check digit, out of the sum. Example:
            // ABC523456 gives 70+33+12 plus 0+14+9+4+35+18, which is 195; 195 mod 10 is 5,
            // matching the check digit.
            var weights = new[] { 7, 3, 1, 0, 7, 3, 1, 7, 3 };
            int sum;

            sum = 0;

            var digits = id.Substring(3, id.Length - 3).ToCharArray().Select(c => int.Parse(c.ToString()));

            // A character outside A to Z matches no letter and adds nothing.
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < LettersWithNumbers.Letters.Length; j++)
                    if (id[i] == LettersWithNumbers.Letters[j])
                    {
                        sum += LettersWithNumbers.NumbersForLetters[j] * weights[i];
                        break;
                    }

            for (int i = 0; i < digits.Count(); i++)
                sum += digits.ElementAt(i) * weights[i + 3];

            sum = sum % 10; //liczba mniejsza niz 10

            if (sum == 10)
                sum = 0;

            return sum == digits.ElementAt(0);
        }
    }
}
