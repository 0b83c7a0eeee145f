#region Uses

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

#endregion

namespace Obrovio.Common
{
    /// <summary>
    ///   Summary description for TextUtility.
    /// </summary>
    public static class TextUtility
    {
        #region Fields

        private static char[] defaultChars = new char[] { };

        #endregion

        #region Constructors

        /// <summary>
        ///   Static constructor
        /// </summary>
        static TextUtility()
        {
            // Filled once when the type is first used; DefaultChars returns this shared array, so
            // changing its contents affects every caller.
            defaultChars = GetDefaultChars();
        }


        #endregion

        #region Methods

        /// <summary>
        ///   Cuts text with specified count of characters.
        /// </summary>
        /// <param name = "lenght">Count of Chars</param>
        /// <param name = "text">Text</param>
        /// <param name = "isHtml">Is text HTML</param>
        /// <param name = "separators">Separator</param>
        /// <param name = "isDott">Should we add ...</param>
        /// <returns>Newly constructed string.</returns>
        public static string SubstringWords(int lenght, string text, bool isHtml, char[] separators, bool isDott)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            var retVal = "";

            if (isHtml)
                text = RemoveHTML(text);

            // Text already shorter than the limit is returned unchanged and never gets the
            // trailing dots.
            if (text.Length < lenght)
                return text;

            // A null separators array throws here; only an empty array falls back to splitting on
            // spaces.
            if (separators.Length == 0)
                separators = GetDefaultChars();

            var arr = text.Split(separators);

            // Starts at 3 to reserve room for the "..." suffix, even when isDott is false.
            var newLength = 3;
            var hasWord = false;

            // Despite its name, this flag means "the text was cut"; only then are dots appended.
            var isLessThat20 = true;

            for (var i = 0; i < arr.Length; i++)
            {
                // The first word adds no separator space; each later word adds its length plus
                // one.
                if (!hasWord)
                    newLength += arr[i].Length;
                else
                    newLength = newLength + arr[i].Length + 1;

                if (newLength > lenght)
                {
                    isLessThat20 = true;
                    break;
                }


                // Empty pieces before the first word, from leading or doubled separators, are
                // skipped.
                if (!hasWord)
                {
                    if (!string.IsNullOrEmpty(arr[i]))
                    {
                        retVal += String.Format("{0}", arr[i]);

                        hasWord = true;
                        isLessThat20 = false;
                    }
                }
                else
                {
                    retVal += String.Format(" {0}", arr[i]);
                    isLessThat20 = false;
                }
            }

            // When not even the first word fits, the text is cut mid-word at the exact limit.
            if (!hasWord)
            {
                isLessThat20 = true;
                retVal = text.Substring(0, lenght);
            }

            if (isDott & isLessThat20)
                return String.Format("{0}...", retVal);

            return String.Format("{0}", retVal);
        }


        /// <summary>
        ///   Returns the IList of strings that are shorter than linelenght with all words intact.
        /// </summary>
        /// <param name = "lenght"></param>
        /// <param name = "text"></param>
        /// <param name = "isHtml"></param>
        /// <param name = "separators"></param>
        /// <param name = "maxLines"></param>
        /// <returns></returns>
        public static IList<string> LineListWords(int lenght, string text, bool isHtml, char[] separators,
            int maxLines)
        {
            return LineListWords(lenght, text, isHtml, separators, maxLines, false);
        }


        /// <summary>
        ///   Returns the IList of strings that are shorter than linelenght with all words intact.
        /// </summary>
        public static IList<string> LineListWords(int lineLength, string text, bool isHtml, char[] separators,
            int maxLines, bool parseEnters)
        {
            // Splits text into lines of at most lineLength chars without breaking words; a word
            // longer than a line still gets a line of its own.
            var retVal = new List<string>();
            var sb = string.Empty;

            if (!string.IsNullOrEmpty(text))
            {
                // empty the \r values
                text = text.Replace("\r", "").Replace("\t", " ");

                if (isHtml)
                    text = RemoveHTML(text);

                // A null separators array throws here; only an empty array falls back to splitting
                // on spaces.
                if (separators.Length == 0)
                    separators = GetDefaultChars();

                var arr = text.Split(separators);

                for (var i = 0; i < arr.Length; i++)
                {
                    if (parseEnters && arr[i].Contains("\n"))
                    {
                        var arr2 = arr[i].Split('\n');
                        // The last piece after the final newline is not closed here; it starts the
                        // next line instead.
                        for (var k = 0; k < arr2.Length - 1; k++)
                        {
                            // Check lenght if we are in bounds add 
                            if (sb.Length + arr2[k].Length + " ".Length > lineLength)
                            {
                                retVal.Add(sb);
                                sb = arr2[k];

                                // Stops once maxLines lines exist.
                                if (retVal.Count >= maxLines) break;
                            }
                            else
                            {
                                if (sb.Length > 0)
                                    sb = sb + " " + arr2[k];
                                else
                                    sb = arr2[k];
                            }

                            // Each newline forces the current line out, even when it is short.
                            retVal.Add(sb);
                            sb = string.Empty;

                            if (retVal.Count >= maxLines) break;
                        }

                        if (!(retVal.Count >= maxLines))
                            sb = arr2[arr2.Length - 1];
                    }
                    else
                    {
                        // Check lenght if we are in bounds add 
                        if (sb.Length + arr[i].Length + " ".Length > lineLength)
                        {
                            // The first word can add an empty line here when it alone exceeds the
                            // line length.
                            retVal.Add(sb);
                            sb = arr[i];
                        }
                        else
                        {
                            if (sb.Length > 0)
                                sb = sb + " " + arr[i];
                            else
                                sb = arr[i];
                        }
                    }

                    if (retVal.Count >= maxLines) break;
                }

                // Try to add the rest
                if (!string.IsNullOrEmpty(sb))
                    if (!(retVal.Count >= maxLines))
                        retVal.Add(sb);
            }

            return retVal;
        }


        /// <summary>
        ///   Cuts text with specified count of characters.
        /// </summary>
        /// <param name = "lenght">Count of Chars</param>
        /// <param name = "text">Text</param>
        /// <param name = "isHtml">Is text HTML</param>
        /// <returns>Newly constructed string.</returns>
        public static string SubstringWords(int lenght, string text, bool isHtml)
        {
            if (!string.IsNullOrEmpty(text))
                return SubstringWords(lenght, text, isHtml, new char[] { }, false);

            return string.Empty;
        }


        /// <summary>
        ///   Removes HTML from string
        /// </summary>
        /// <param name = "in_HTML">String that may contain HTML</param>
        /// <returns>String without HTML</returns>
        public static string RemoveHTML(string in_HTML)
        {
            // Non-greedy match removes each tag up to its first closing bracket; a lone "<" with
            // no ">" is kept.
            return Regex.Replace(in_HTML, @"<(.|\n)*?>", string.Empty);
        }


        private static char[] GetDefaultChars()
        {
            return new char[] { ' ' };
        }

        #endregion

        #region Properties

        /// <summary>
        ///   Gets the default chars.
        /// </summary>
        /// <value>The default chars.</value>
        public static char[] DefaultChars
        {
            get { return defaultChars; }
        }

        #endregion

        /// <summary>
        /// Returns null, not an empty list, for null or empty input; commas and semicolons count as
        /// spaces.
        /// </summary>
        public static List<string> BuildListOfWordsForSearch(string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
                return null;
            var searchTextList = new List<string>();
            if (searchText.Contains(",")) searchText = searchText.Replace(",", " ");
            if (searchText.Contains(";")) searchText = searchText.Replace(";", " ");
            var searchStringWords = searchText.Split(' ');
            foreach (var word in searchStringWords)
            {
                if (!string.IsNullOrEmpty(word.Trim()))
                    searchTextList.Add(word.Trim());
            }

            return searchTextList;
        }

        /// <summary>
        /// Same splitting as BuildListOfWordsForSearch, but wraps each word as %word% for a LIKE
        /// pattern; % and _ in the input are not escaped.
        /// </summary>
        public static List<string> BuildListOfWordsForLikeSearch(string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
                return null;
            var searchTextList = new List<string>();
            if (searchText.Contains(",")) searchText = searchText.Replace(",", " ");
            if (searchText.Contains(";")) searchText = searchText.Replace(";", " ");
            var searchStringWords = searchText.Split(' ');
            foreach (var word in searchStringWords)
            {
                if (!string.IsNullOrEmpty(word.Trim()))
                    searchTextList.Add(string.Format("%{0}%", word.Trim()));
            }

            return searchTextList;
        }
    }
}
