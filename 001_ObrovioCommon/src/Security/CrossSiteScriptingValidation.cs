namespace Obrovio.Common.Security
{
    /// <summary>
    /// Tells whether a string looks like markup or a character reference: a '&lt;' followed by a
    /// letter, '!', '/' or '?', or "&amp;#". matchIndex is where the match starts.
    /// </summary>
    internal static class CrossSiteScriptingValidation
    {
        internal static bool IsDangerousString(string s, out int matchIndex)
        {
            matchIndex = 0;
            for (int i = 0; i < s.Length - 1; i++)
            {
                char next = s[i + 1];
                if ((s[i] == '<' && (char.IsAsciiLetter(next) || next == '!' || next == '/' || next == '?'))
                    || (s[i] == '&' && next == '#'))
                {
                    matchIndex = i;
                    return true;
                }
            }

            return false;
        }
    }
}
