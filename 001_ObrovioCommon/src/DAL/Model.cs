/*
 * Message texts for exceptions: the range text is a composite format string with the value at {0},
 * and the read-only text begins with a space, so it reads as a suffix when appended to a name.
 */
namespace Obrovio.Common.DAL
{
    public static class Model
    {

        public const string Exception_ValueOfOutRange = "Value '{0}' is out of valid range.";
        public const string Exception_IdIsReadOnly = " is readonly in this context";
    }
}
