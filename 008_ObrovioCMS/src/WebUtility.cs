using System;
using System.Globalization;
using System.IO;
using System.Text;
using Obrovio.CMS.Http;
using Obrovio.Common;

namespace Obrovio.CMS
{
    /// <summary>
    /// Utilities that work with the Web/HTTP/HTML.
    /// </summary>
    public static class WebUtility
    {
        public static readonly string[] Verbs = { "GET", "POST", "HEAD", "PUT", "DELETE", "TRACE", "OPTIONS" };

        /// <summary>
        /// Full url encode that does not handle query strings encoding.
        /// </summary>
        /// <param name="fullUrlToEncode"></param>
        /// <returns></returns>
        public static string FullUrlEncode(string fullUrlToEncode)
        {
            // Null and empty input both give an empty string without parsing.
            if (!String.IsNullOrEmpty(fullUrlToEncode))
            {
                var builder = new UrlBuilder(fullUrlToEncode);

                return builder.ToString(true, true, true, true, true);
            }
            else return String.Empty;
        }

        #region Url Encoding/Decoding
        /// <summary>
        /// Encodes the name/value so that it is safe to include in the url (i.e. not ?name=value. )
        /// </summary>
        /// <param name="urlToEncode">Url to encode.</param>
        /// <returns>UrlEncoded string.</returns>
        public static string UrlEncode(string urlToEncode)
        {
            return UrlEncode(urlToEncode, Encoding.UTF8);
        }

        /// <summary>
        /// Encodes the name/value so that it is safe to include in the url (i.e. not ?name=value. )
        /// </summary>
        /// <param name="urlToEncode">Url to encode.</param>
        /// <param name="encoding">Encoding to use.</param>
        /// <returns>UrlEncoded string.</returns>
        public static string UrlEncode(string urlToEncode, Encoding encoding)
        {
            // Encoding is delegated to HttpUtility; any blank left in the result is turned into
            // '+' to match the '+'-to-blank rule in UrlDecode.
            string result = System.Web.HttpUtility.UrlEncode(urlToEncode, encoding);
            // Blanks become '+' since we read '+' from the url as ' ' back.
            return result.Replace(' ', '+');
        }

        public static string UrlDecode(string urlToDecode)
        {
            return UrlDecode(urlToDecode, Encoding.UTF8);
        }

        public static string UrlDecode(string urlToDecode, Encoding encoding)
        {
            // Null is read as empty; '+' is turned into a blank before decoding, so "a+b" decodes
            // to "a b" while "%2B" still gives '+'.
            string htmlDecoded = (urlToDecode ?? String.Empty).Replace('+', ' ');
            return System.Web.HttpUtility.UrlDecode(htmlDecoded, encoding);
        }
        #endregion
        #region Path work
        /// <summary>
        /// Get whether a virtual or a physical path exists.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool PathExists(string virtualPathOrPhysicalPath, IHttpContext httpContext)
        {
            // A leading '~' or '/' marks a site path, checked through the context with forward
            // slashes; anything else is a disk path, and only files are found, not folders.
            if (virtualPathOrPhysicalPath.StartsWith("~") || virtualPathOrPhysicalPath.StartsWith("/"))
            {
                virtualPathOrPhysicalPath = virtualPathOrPhysicalPath.Replace(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
                return httpContext.VirtualPathExists(virtualPathOrPhysicalPath);
            }
            else
            {
                virtualPathOrPhysicalPath = virtualPathOrPhysicalPath.Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar);
                return File.Exists(virtualPathOrPhysicalPath);
            }
        }

        /// <summary>
        /// Neither argument may be null. A rooted path2 replaces path1 entirely, and an empty part
        /// returns the other unchanged.
        /// </summary>
        public static string VirtualPathCombine(string path1, string path2)
        {
            if (path2.Length == 0)
            {
                return path1;
            }
            else if (path1.Length == 0)
            {
                return path2;
            }
            else if (Path.IsPathRooted(path2))
            {
                return path2;
            }
            else
            {
                char c = path1[path1.Length - 1];
                // A trailing disk separator is swapped for '/', so "a\" plus "b" gives "a/b".
                if (c == Path.DirectorySeparatorChar)
                {
                    // replace in last existing path
                    path1 = path1.Substring(0, path1.Length - 1) + Path.AltDirectorySeparatorChar;
                    c = Path.AltDirectorySeparatorChar;
                }

                if (c == Path.AltDirectorySeparatorChar || c == Path.VolumeSeparatorChar)
                {
                    // the separator is already there
                    return path1 + path2;
                }
                else
                {
                    // no separator so we need to add one
                    return path1 + Path.AltDirectorySeparatorChar + path2;
                }
            }
        }

        public static string GetVirtualPath(string fullPath, IHttpContext httpContext)
        {
            string basePath = httpContext.MapPath("/");
            // The site root test ignores case; a path outside the root gives an empty string.
            if (fullPath.ToLower().StartsWith(basePath.ToLower()))
            {
                fullPath = fullPath.Substring(basePath.Length);
                fullPath = fullPath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                // Ensures the result starts with '/', so the root itself maps to "/".
                if (fullPath.Length == 0 || fullPath[0] != Path.AltDirectorySeparatorChar)
                    return Path.AltDirectorySeparatorChar + fullPath;
                else
                    return fullPath;
            }
            else
            {
                return String.Empty;
            }
        }

        // Takes virtual path or peforms mappath to convert it to physical location, can be used to check for virtual file existence
        public static string GetSafePath(string virtualPathOrPhysicalPath, IHttpContext httpContext)
        {
            if (!String.IsNullOrEmpty(virtualPathOrPhysicalPath))
            {
                // Only "~/" or "/" starts are mapped through the context; any other text is
                // returned as given, assumed to be a disk path already.
                if (virtualPathOrPhysicalPath.StartsWith("~/") || virtualPathOrPhysicalPath.StartsWith("/"))
                {
                    return httpContext.MapPath(virtualPathOrPhysicalPath);
                }
                else
                {
                    return virtualPathOrPhysicalPath;
                }
            }
            else return String.Empty;
        }
        #endregion
        #region UX
        /// <summary>
        /// Encodes all characters and then replaces crlf, cr, lf, ' ' for known HTML representations.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string FormatPlainTextAsHtml(String s)
        {
            if (s == null)
                return String.Empty;

            StringBuilder builder = new StringBuilder();

            int len = s.Length;

            char prevCh = '\0';

            // Escape characters.

            for (int i = 0; i < len; i++)
            {
                char ch = s[i];

                switch (ch)
                {
                    case '"':
                        builder.Append("&quot;");
                        break;
                    case '&':
                        builder.Append("&amp;");
                        break;
                    case '<':
                        builder.Append("&lt;");
                        break;
                    case '>':
                        builder.Append("&gt;");
                        break;
                    /*
                    * We sometimes get old style mac or unix new lines... So handle
                    * them.  With <br />\n or \n or \r or \r\n
                    */
                    case '\n':
                        builder.Append("<br />");
                        break;
                    // Carriage returns are dropped so "\r\n", "\n" and a lone "\n" each give one
                    // "<br />"; a lone "\r" gives no break.
                    case '\r':
                        break;
                    /*
                    * Formats blank into &nbsp;  This happens anytime after the first
                    * blank.
                    */
                    case ' ':
                        // The first blank in a run stays a plain space and each later one becomes
                        // "&nbsp;", so three blanks give " &nbsp;&nbsp;" and the run keeps its
                        // width in HTML.
                        if (prevCh != ' ')
                        {
                            builder.Append(ch);
                        }
                        else
                        {
                            builder.Append("&nbsp;");
                        }
                        break;
                    default:
                        // 160 - 255 if encoded outside text will send unknown chars to browser
                        if (ch >= 160 && ch < 256)
                        {
                            builder.Append("&#");
                            builder.Append(Convert.ToInt32(ch).ToString(NumberFormatInfo.InvariantInfo));
                            builder.Append(';');
                        }
                        else
                        {
                            builder.Append(ch);
                        }
                        break;
                }

                prevCh = ch;
            }

            return builder.ToString();
        }
        #endregion

        /// <summary>
        /// Converts the publishing common status to web common status.
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static Common.Status ToWebCommonStatus(this Common.Status status)
        {
            // Only one of returning id or log entries is carried over, and the returning id wins
            // when both are set.
            if (status.ReturningId != null)
                return new Common.Status(status.Value, status.ReturningId);

            if (status.LogEntries != null && status.LogEntries.Length > 0)
                return new Common.Status(status.Value, status.LogEntries);

            return new Common.Status(status.Value);
        }

        /// <summary>
        /// Gets the virtual url of a resource.
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        public static string GetResourceUrl(string resourceName, IHttpContext httpContext)
        {
            // The resource name is inserted without URL encoding.
            string theUrl = string.Format("~/api/resources?name={0}", resourceName);
            return theUrl;
        }
    }
}
