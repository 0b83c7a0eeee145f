/*
 * Parses a URL string or Uri into an SSL flag, host, port, path and an ordered, editable list of
 * query parameters, then rebuilds the URL text on demand. The constructors go through
 * UrlBuilderFromUri, which splits off the query and hands it to FillFromString. The dictionary and
 * list members read and edit that same parameter list, matching keys without regard to case, and
 * their edits set hasChanges. ToString(...) joins the pieces back and can leave out scheme, host,
 * path or query. Comparison and equality work on that rebuilt text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Obrovio.Common;

namespace Obrovio.CMS
{
    /// <summary>
    /// Our simple Url Builder class.
    /// </summary>
    public class UrlBuilder : IDictionary<string, string>, IList<KeyValuePair<string, string>>, IComparable<UrlBuilder>, ICloneable, IEquatable<UrlBuilder>, IComparable<Uri>, IEquatable<Uri>, ISerializable
    {
        #region Fields and constants
        /// <summary>
        /// Parameters separator character.
        /// </summary>
        private const char UrlQueryStringSeparator = '?';

        /// <summary>
        /// To separate protocol from host.
        /// </summary>
        private const char ProtocolHostSeparator = ':';

        /// <summary>
        /// To separate parts of the path.
        /// </summary>
        private const char PathSeparator = '/';

        /// <summary>
        /// Default query strings separator.
        /// </summary>
        private const char DefaultQueryStringsSeparator = '&';

        /// <summary>
        /// To separate name from value.
        /// </summary>
        private const char ParameterKeyEqualsValueSign = '=';

        /// <summary>
        /// Default HTTP port.
        /// </summary>
        private const int DefaultPort = 80;

        /// <summary>
        /// Default HTTPS port.
        /// </summary>
        private const int DefaultSslPort = 443;

        /// <summary>
        /// True if SSL was being used.
        /// </summary>
        protected bool useSsl = false;

        /// <summary>
        /// True if this is a protocol relative Url - those starting with '//'
        /// </summary>
        private bool isProtocolRelative = false;

        /// <summary>
        /// Host name.
        /// </summary>
        protected string hostName;

        /// <summary>
        /// Host port.
        /// </summary>
        protected int? hostPort = null;

        /// <summary>
        /// Partial path appended after the host.
        /// </summary>
        protected string url;

        /// <summary>
        /// Query strings separator.
        /// </summary>
        private char? queryStrSeparator = null;

        /// <summary>
        /// Parameters.
        /// </summary>
        protected List<QueryStringItem> parameters;

        /// <summary>
        /// The original query string that this object was initialized with.
        /// </summary>
        protected string originalQueryString;

        /// <summary>
        /// To check whether we should be using the original query string, or fill from parameter collection.
        /// </summary>
        protected bool hasChanges;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public UrlBuilder()
        {
            // Empty host and path make IsEmpty true, and a null hostPort makes HostPort fall back
            // to 80 or 443 by the Ssl flag.
            this.parameters = new List<QueryStringItem>();
            this.useSsl = false;
            this.hostName = string.Empty;
            this.hostPort = null;
            this.url = string.Empty;
            this.originalQueryString = string.Empty;
            // False means the parameter list still matches originalQueryString, so a separator
            // change may re-parse it.
            this.hasChanges = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strUri"></param>
        public UrlBuilder(string strUri)
        {
            Uri uri = null;
            // strUri must not be null, since StartsWith is called on it. A leading "//" forces an
            // absolute parse so a host is read; otherwise relative references such as "page?x=1"
            // are accepted too.
            if (Uri.TryCreate(strUri, strUri.StartsWith("//") ? UriKind.Absolute : UriKind.RelativeOrAbsolute, out uri))
            {
                // The same "//" test marks the result protocol relative, which later drops the
                // scheme in ToString.
                UrlBuilderFromUri(uri, strUri.StartsWith("//"));
            }
            else
            {
                // An unparsable string leaves the builder in the same empty state as the
                // parameterless constructor.
                this.parameters = new List<QueryStringItem>();
                this.useSsl = false;
                this.hostName = string.Empty;
                this.hostPort = null;
                this.url = string.Empty;
                this.originalQueryString = string.Empty;
                this.hasChanges = false;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uri"></param>
        public UrlBuilder(Uri uri)
        {
            // uri must not be null, because its IsAbsoluteUri is read first.
            UrlBuilderFromUri(uri);
        }

        /// <summary>
        /// The real constructor.
        /// </summary>
        /// <param name="uri"></param>
        private void UrlBuilderFromUri(Uri uri, bool isProtocolRelative = false)
        {
            // Only the string constructor can set this flag; the Uri constructor passes the
            // default false.
            this.isProtocolRelative = isProtocolRelative;
            parameters = new List<QueryStringItem>();
            if (!uri.IsAbsoluteUri)
            {
                // A relative reference has no scheme, host or port, so only path and query are kept.
                hostName = string.Empty;
                // OriginalString is used because a relative Uri has no Query or AbsolutePath.
                // Example: "docs/page?x=1#top" loses "#top", then splits at the first '?' into url
                // "docs/page" and original query "x=1".
                string rel = uri.OriginalString;
                int hashIndex = rel.IndexOf('#');
                if (hashIndex >= 0)
                    rel = rel.Substring(0, hashIndex);
                int queryIndex = rel.IndexOf(UrlQueryStringSeparator);
                url = queryIndex < 0 ? rel : rel.Substring(0, queryIndex);
                originalQueryString = queryIndex < 0 ? string.Empty : rel.Substring(queryIndex + 1);
                if (originalQueryString.Length > 0)
                    FillFromString(originalQueryString, true);
                // Parsing is not an edit, so hasChanges stays false and a later separator change
                // may still re-parse the original query.
                hasChanges = false;
                return;
            }
            // The scheme check ignores case; any scheme other than https is written back as http.
            useSsl = String.Compare(uri.Scheme, "https", true) == 0;
            hostName = uri.Host;
            hostPort = (isProtocolRelative && uri.Port < 0 ? UrlBuilder.DefaultPort : uri.Port);
            // AbsolutePath is the escaped path without query or fragment.
            url = uri.AbsolutePath;
            if (!String.IsNullOrEmpty(uri.Query) && uri.Query.Length > 0)
            {
                // Uri.Query keeps its leading '?', which is dropped so originalQueryString holds
                // only the pairs.
                if (uri.Query[0] == UrlQueryStringSeparator)
                    originalQueryString = uri.Query.Substring(1);
                else
                    originalQueryString = uri.Query;
                // Parsing uses QueryStringsSeparator, which is still '&' here because
                // queryStrSeparator is null during construction.
                FillFromString(originalQueryString, true);
            }
            hasChanges = false;
        }

        /// <summary>
        /// Splits s on QueryStringsSeparator and appends the pieces to the current list. The first
        /// '=' of each piece divides name from value, and later '=' signs stay in the value.
        /// Example with '&amp;': "a=1&amp;b=c=d&amp;flag" gives a/1, b/"c=d" and an item with no
        /// name and value "flag". With urlencoded true both parts go through WebUtility.UrlDecode,
        /// which also turns '+' into a space.
        /// </summary>
        private void FillFromString(String s, Boolean urlencoded)
        {
            // A null or empty string yields no items.
            int l = (s != null) ? s.Length : 0;
            int i = 0;

            while (i < l)
            {
                // find next & while noting first = on the way (and if there are more)

                int si = i;
                // ti holds the index of the first '=' in the current piece, or -1 if the piece has
                // none.
                int ti = -1;

                while (i < l)
                {
                    char ch = s[i];

                    if (ch == '=')
                    {
                        if (ti < 0)
                            ti = i;
                    }
                    else if (ch == QueryStringsSeparator)
                    {
                        // i stops on the separator, and the outer loop's i++ skips past it.
                        break;
                    }

                    i++;
                }

                // extract a=value

                string name = null;
                string value = null;

                // Without '=' the whole piece becomes the value and the name stays null, so
                // QueryStringItem.ToString writes it back as the bare value.
                if (ti >= 0)
                {
                    name = s.Substring(si, ti - si);
                    value = s.Substring(ti + 1, i - ti - 1);
                }
                else
                {
                    value = s.Substring(si, i - si);
                }

                // add name/value to the collection

                if (urlencoded)
                    parameters.Add(new QueryStringItem(WebUtility.UrlDecode(name), WebUtility.UrlDecode(value)));
                else
                    parameters.Add(new QueryStringItem(name, value));

                // A separator as the last character would otherwise vanish, so an empty item is
                // added. For example, "a=1&" gives a/1 plus an empty item, and ToString writes it
                // back as "?a=1&".
                if (i == l - 1 && s[i] == this.QueryStringsSeparator)
                    parameters.Add(new QueryStringItem(String.Empty));

                i++;
            }
        }
        #endregion

        #region Querystrings
        /// <summary>
        /// Original query string.
        /// </summary>
        public string OriginalQueryString
        {
            get
            {
                // Stays as parsed; later edits change only the parameter list, not this text.
                return originalQueryString;
            }
        }

        /// <summary>
        /// QueryStrings separator.
        /// </summary>
        public char QueryStringsSeparator
        {
            get
            {
                // Falls back to '&' until a separator is set.
                return queryStrSeparator ?? DefaultQueryStringsSeparator;
            }
            set
            {
                queryStrSeparator = value;

                // Re-parses the original query with the new separator only while no parameter edit
                // has been made; after an edit the current list is kept. Example: original
                // "a=1;b=2" parses with '&' to one item a/"1;b=2", and setting ';' rebuilds it as
                // a/1 and b/2.
                if (!hasChanges && !String.IsNullOrEmpty(originalQueryString))
                {
                    parameters.Clear();
                    FillFromString(originalQueryString, true);
                }
            }
        }

        /// <summary>
        /// Use SSL?
        /// </summary>
        public bool Ssl
        {
            get
            {
                return useSsl;
            }
            set
            {
                useSsl = value;
            }
        }

        /// <summary>
        /// Hostname property.
        /// </summary>
        public string HostName
        {
            get
            {
                return hostName;
            }
            set
            {
                hostName = value;
            }
        }

        /// <summary>
        /// Port property.
        /// </summary>
        public int HostPort
        {
            get
            {
                // With no explicit port the value follows the Ssl flag (443 when true, 80
                // otherwise), so flipping Ssl also changes the port of a builder that never had
                // one set.
                return hostPort ?? (useSsl ? DefaultSslPort : DefaultPort);
            }
            set
            {
                hostPort = value;
            }
        }

        /// <summary>
        /// Url.
        /// </summary>
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
            }
        }

        /// <summary>
        /// True if default port is being used (i.e. port = 80, or 443 with ssl).
        /// </summary>
        public bool IsDefaultPort
        {
            get
            {
                if (useSsl)
                    return this.HostPort == UrlBuilder.DefaultSslPort;
                else
                    return this.HostPort == UrlBuilder.DefaultPort;
            }
        }
        #endregion

        #region Implementation of IDictionary

        /// <summary>
        /// Keys match ignoring case, so adding "ID" when "id" exists overwrites the value of "id"
        /// and keeps its key spelling and position.
        /// </summary>
        public void Add(string key, string value)
        {
            if (!ContainsKey(key))
                parameters.Add(new QueryStringItem(key, value));
            else
            {
                // Update the existing item
                var item = parameters.FirstOrDefault(qsi => String.Compare(qsi.Key, key, true) == 0);
                item.Value = value;
            }

            hasChanges = true;
        }

        public void Add(KeyValuePair<string, string> item)
        {
            Add(item.Key, item.Value);
        }

        public bool ContainsKey(string key)
        {
            // Enumerates this object's key/value pairs and compares keys ignoring case.
            return this.Any(qsi => String.Compare(qsi.Key, key, true) == 0);
        }

        public bool Contains(KeyValuePair<string, string> item)
        {
            // Only the first key match is checked, and its value must then match case-sensitively.
            var existing = parameters.FirstOrDefault(q => String.Compare(q.Key, item.Key, true) == 0);
            if (existing != null)
                return String.Compare(existing.Value, item.Value) == 0;

            return false;
        }

        public bool Remove(string key)
        {
            // Removes only the first item whose key matches ignoring case; later duplicates, which
            // parsing "a=1&a=2" can create, stay.
            var existing = parameters.FirstOrDefault(q => String.Compare(q.Key, key, true) == 0);
            if (existing != null)
                if (parameters.Remove(existing))
                {
                    hasChanges = true;
                    return true;
                }
            return false;
        }

        public bool Remove(KeyValuePair<string, string> item)
        {
            var existing = parameters.FirstOrDefault(q => String.Compare(q.Key, item.Key, true) == 0);
            // Both the first key match and its exact value must agree before anything is removed.
            if (existing != null && String.Compare(existing.Value, item.Value) == 0)
                if (parameters.Remove(existing))
                {
                    hasChanges = true;
                    return true;
                }
            return false;
        }

        public void RemoveAt(int index)
        {
            // Out-of-range indexes are ignored instead of throwing.
            if (index >= 0 && index < this.Count)
            {
                parameters.RemoveAt(index);
                hasChanges = true;
            }
        }

        public ICollection<string> Keys
        {
            get
            {
                // Returns a snapshot list, so editing it does not change the parameters.
                return parameters.Select(qsi => qsi.Key).ToList();
            }
        }

        public ICollection<string> Values
        {
            get
            {
                return parameters.Select(qsi => qsi.Value).ToList();
            }
        }

        public bool TryGetValue(string key, out string value)
        {
            // value is the empty string, not null, when the key is missing.
            value = String.Empty;
            var existing = parameters.FirstOrDefault(q => String.Compare(q.Key, key, true) == 0);
            if (existing != null)
            {
                value = existing.Value;
                return true;
            }

            return false;
        }

        public string this[string key]
        {
            get
            {
                // A missing key reads as the empty string.
                var qsi = parameters.FirstOrDefault(q => String.Compare(q.Key, key, true) == 0);
                if (qsi != null)
                    return qsi.Value;
                return String.Empty;
            }
            set
            {
                // A missing key is added at the end through Add; an existing one keeps its key and
                // position.
                var qsi = parameters.FirstOrDefault(q => String.Compare(q.Key, key, true) == 0);
                if (qsi != null)
                {
                    qsi.Value = value;
                    hasChanges = true;
                }
                else
                    Add(key, value);
            }
        }

        public KeyValuePair<string, string> this[int index]
        {
            get
            {
                QueryStringItem qsi = parameters[index];
                return new KeyValuePair<string, string>(qsi.Key, qsi.Value);
            }
            set
            {
                // Only the value is replaced; the key of the incoming pair is ignored.
                QueryStringItem qsi = parameters[index];
                qsi.Value = value.Value;
                hasChanges = true;
            }
        }

        public void Clear()
        {
            // Clearing counts as an edit, so a later separator change no longer re-parses the
            // original query.
            parameters.Clear();
            hasChanges = true;
        }

        public void Insert(int index, KeyValuePair<string, string> item)
        {
            // An existing item with the same key is removed first, so index counts positions after
            // that removal. Example: with a, b, c, Insert(2, b=9) removes b and then inserts at
            // position 2, giving a, c, b=9.
            if (ContainsKey(item.Key))
                Remove(item.Key);
            parameters.Insert(index, new QueryStringItem(item.Key, item.Value));
            hasChanges = true;
        }

        public int IndexOf(KeyValuePair<string, string> item)
        {
            for (int i = 0; i < parameters.Count; i++)
            {
                // Matches by key only, ignoring case; the value of item is not compared.
                if (String.Compare(parameters[i].Key, item.Key, true) == 0)
                    return i;
            }
            return -1;
        }

        public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
        {
            // array must have room for Count entries from arrayIndex on.
            for (int i = arrayIndex; i < parameters.Count + arrayIndex; i++)
            {
                var pair = parameters[i - arrayIndex];
                array[i] = new KeyValuePair<string, string>(pair.Key, pair.Value);
            }
        }

        public int Count
        {
            get
            {
                return parameters.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public bool IsEmpty
        {
            get
            {
                // Query parameters do not count, so a builder holding only a query string is still
                // empty.
                return String.IsNullOrEmpty(hostName) && String.IsNullOrEmpty(url);
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return this.parameters.Select(qsi => new KeyValuePair<string, string>(qsi.Key, qsi.Value)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.parameters.Select(qsi => new KeyValuePair<string, string>(qsi.Key, qsi.Value)).GetEnumerator();
        }
        #endregion

        #region To String
        public string Serialize()
        {
            // The serialized form is exactly the full ToString output.
            return ToString();
        }

        public string ToHtmlString()
        {
            return ToString();
        }

        /// <summary>
        /// Builds the url ToString().
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Full URL with scheme, host, port, path and query, and separators that are not
            // HTML-encoded.
            return ToString(false, true, true, true, true);
        }

        public string ToString(bool htmlEncode, bool includeProtocolIfPresent, bool includeHostAndPort, bool includePath, bool includeQueryStrings)
        {
            bool lastCharWasASlash = false;
            var builder = new StringBuilder();

            // Hostname goes first on the path, so you must include protocol and host together.
            if (!String.IsNullOrEmpty(HostName))
            {
                // Protocol-relative builders skip the scheme but still get the "//host" part
                // below.
                if (includeProtocolIfPresent && !this.isProtocolRelative)
                    builder.Append(Ssl ? "https" : "http").Append(ProtocolHostSeparator);

                // Same as includeHostAndPort || includeProtocolIfPresent, so asking for the scheme
                // alone still writes the host after it.
                if (includeHostAndPort || !includeHostAndPort && includeProtocolIfPresent)
                {
                    builder.Append(PathSeparator).Append(PathSeparator).Append(HostName);

                    // The port is printed only when it differs from the default for the Ssl flag,
                    // e.g. host "example.com" on 8080 gives "//example.com:8080".
                    if (!IsDefaultPort)
                        builder.Append(ProtocolHostSeparator).Append(HostPort);

                    // Remembered so the path step below does not double the slash.
                    lastCharWasASlash = HostName.EndsWith(PathSeparator.ToString());
                }
            }

            // Path is next
            if (includePath)
            {
                // Keeps exactly one slash between host and path. A path without a leading slash
                // gets one, and an empty path becomes "/". A leading slash is dropped after a host
                // that ends in '/'. Relative paths are prefixed too, so "docs/page" is written
                // "/docs/page".
                if (!lastCharWasASlash && !Url.StartsWith(PathSeparator.ToString()))
                    builder.Append(PathSeparator).Append(Url);
                else if (lastCharWasASlash && Url.StartsWith(PathSeparator.ToString()))
                    builder.Append(Url.Substring(1));
                else
                    builder.Append(Url);
            }

            // Query String
            if (includeQueryStrings && parameters.Count > 0)
            {
                // Example: parameters a/1 and b/"x y" give "?a=1&b=x+y"; with htmlEncode true the
                // separator becomes "&amp;".
                builder.Append(UrlQueryStringSeparator);
                for (int i = 0; i < parameters.Count; i++)
                {
                    // The separator goes before every item except the first, and each item writes
                    // itself URL-encoded through QueryStringItem.ToString.
                    if (i > 0)
                        // Output Querystring parameter separator
                        if (htmlEncode)
                            builder.Append(HttpUtility.HtmlEncode(this.QueryStringsSeparator.ToString()));
                        else
                            builder.Append(this.QueryStringsSeparator);

                    // Output querystring parameter
                    builder.Append(parameters[i]);
                }
            }

            return builder.ToString();
        }
        #endregion

        #region ICloneable/IComparable/IEquatable implementation
        /// <summary>
        /// Orders by the full rebuilt text with HTML-encoded separators; a null other sorts first,
        /// so this returns 1.
        /// </summary>
        public int CompareTo(UrlBuilder other)
        {
            if (other != null)
                return String.Compare(this.ToString(true, true, true, true, true), other.ToString(true, true, true, true, true));

            return 1;
        }

        public int CompareTo(Uri other)
        {
            if (other != null)
                return String.Compare(this.ToString(false, true, true, true, true), new UrlBuilder(other).ToString(false, true, true, true, true));

            return 1;
        }

        public bool Equals(UrlBuilder other)
        {
            // Equality is text equality of the rebuilt URLs, so parameter order counts: "a=1&b=2"
            // and "b=2&a=1" are not equal.
            return this.CompareTo(other) == 0;
        }

        public bool Equals(Uri other)
        {
            return this.CompareTo(other) == 0;
        }

        public UrlBuilder Clone()
        {
            // Parameters are copied as new items, so value edits on the clone leave this builder
            // untouched.
            var builder = new UrlBuilder();
            builder.useSsl = this.useSsl;
            builder.hostName = this.hostName;
            builder.hostPort = this.hostPort;
            builder.url = this.url;
            builder.queryStrSeparator = this.queryStrSeparator;

            foreach (QueryStringItem qsi in parameters)
            {
                builder.parameters.Add(new QueryStringItem(qsi.Key, qsi.Value));
            }

            return builder;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion

        #region QueryStringItem
        /// <summary>
        /// Simple QueryString item that has a Name and Value.
        /// </summary>
        protected class QueryStringItem
        {
            /// <summary>
            /// Name of the parameter.
            /// </summary>
            public string Key { get; private set; }

            /// <summary>
            /// Value of the parameter.
            /// </summary>
            public string Value { get; set; }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="key"></param>
            public QueryStringItem(string key)
            {
                // Value stays null, and ToString treats null like empty.
                this.Key = key;
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="key"></param>
            /// <param name="value"></param>
            public QueryStringItem(string key, string value)
            {
                this.Key = key;
                this.Value = value;
            }

            /// <summary>
            /// To string.  Key=Value
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // Three forms: nothing for an empty pair, the encoded value alone when there is no
                // key, else key=value with both parts encoded.
                if (String.IsNullOrEmpty(this.Key) && String.IsNullOrEmpty(this.Value))
                    return String.Empty;

                else if (String.IsNullOrEmpty(this.Key) && !String.IsNullOrEmpty(this.Value))
                {
                    return WebUtility.UrlEncode(this.Value);
                }
                else
                {
                    // A key with an empty value gives "key=".
                    return WebUtility.UrlEncode(Key) + ParameterKeyEqualsValueSign + WebUtility.UrlEncode(Value);
                }
            }
        }
        #endregion
    }
}
