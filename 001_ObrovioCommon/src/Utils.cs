/*
 * Two static helpers: one reads a value that may be DBNull, the other turns plain text into HTML
 * that keeps line breaks and runs of spaces and escapes markup characters.
 */
#region

using System;
using System.Text;

#endregion

namespace Obrovio.Common
{
    /// <summary>
    ///   Summary description for Utils.
    /// </summary>
    public static class Utils
    {
        #region Methods

        /// <summary>
        /// DBNull gives defaultValue; any other value, null included, is cast straight to T, so a
        /// value of another type makes the cast throw.
        /// </summary>
        public static T GetValueOrDefault<T>(object o, T defaultValue)
        {
            return o is DBNull ? defaultValue : (T) o;
        }


        /// <summary>
        /// Walks the text one character at a time, using the previous character to spot runs of
        /// spaces. Example: a, two spaces, b&lt;c&gt; becomes a &amp;nbsp;b&amp;lt;c&amp;gt;, and x
        /// followed by CR LF and y becomes x&lt;br /&gt;y. Null input gives an empty string.
        /// </summary>
        internal static string FormatPlainTextAsHtml(string s)
        {
            var result = new StringBuilder();
            if (s == null)
                return string.Empty;

            var length = s.Length;
            var prevChar = '\0';
            for (var i = 0; i < length; i++)
            {
                var currentChar = s[i];
                // Characters up to the space: newline, carriage return and space get special
                // handling, and other control characters such as tab are copied as they are.
                if (currentChar <= ' ')
                {
                    switch (currentChar)
                    {
                        case '\n':
                            result.Append("<br />");
                            break;
                        case '\r':
                            break;
                        case ' ':
                            // Only the second and later spaces in a run become &nbsp;, so the
                            // first space still lets the browser wrap the line.
                            if (prevChar == ' ')
                                result.Append("&nbsp;");
                            else
                                result.Append(currentChar);

                            break;
                        default:
                            // Characters from 160 through 255 are written as numeric references,
                            // e.g. char 233 becomes "&#233;".
                            if (currentChar < '\x00a0' || currentChar >= 'Ā')
                            {
                                result.Append(currentChar);
                            }
                            else
                            {
                                result.Append("&#");
                                result.Append(Convert.ToInt32(currentChar)
                                                  .ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                result.Append(';');
                            }

                            break;
                    }
                }
                else if (currentChar <= '&')
                {
                    // From '!' to '&', only the double quote and the ampersand are escaped; the
                    // rest are copied.
                    switch (currentChar)
                    {
                        case '"':
                            result.Append("&quot;");
                            break;
                        case '&':
                            result.Append("&amp;");
                            break;
                        default:
                            if (currentChar < '\x00a0' || currentChar >= 'Ā')
                            {
                                result.Append(currentChar);
                            }
                            else
                            {
                                result.Append("&#");
                                result.Append(Convert.ToInt32(currentChar)
                                                  .ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                result.Append(';');
                            }

                            break;
                    }
                }
                else if (currentChar == '<')
                {
                    result.Append("&lt;");
                }
                else if (currentChar == '>')
                {
                    result.Append("&gt;");
                }
                else
                {
                    // All other characters are copied unless they fall in 160 through 255, which
                    // become numeric references as in the comment above.
                    if (currentChar < '\x00a0' || currentChar >= 'Ā')
                    {
                        result.Append(currentChar);
                    }
                    else
                    {
                        result.Append("&#");
                        result.Append(Convert.ToInt32(currentChar)
                                          .ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                        result.Append(';');
                    }
                }

                // Updated for every character, so a space after a newline or a carriage return
                // starts a new run.
                prevChar = currentChar;
            }

            return result.ToString();
        }

        #endregion
    }
}
