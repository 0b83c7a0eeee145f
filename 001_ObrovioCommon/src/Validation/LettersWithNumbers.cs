/*
 * Maps the letters A to Z to the numbers 10 to 35, which turns letters into digits for checksums.
 */
namespace Obrovio.Common.Validation
{
    public static class LettersWithNumbers
    {
        public static readonly char[] Letters = new[] { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };
        public static readonly int[] NumbersForLetters = new[] { 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35 };
    }
}
