/*
 * Holds a hyperlink whose href is either a literal URL or path, or a token such as ${Link.12} for
 * a page tree item or ${Attachment.61} for an attachment. GetHref resolves these tokens when the
 * link is rendered, looking up the PagesManager and AttachmentsManager singletons and falling back
 * to the raw href. The token getters and setters read and write the same prefix, id and "}"
 * layout. Links are stored as XML through XmlSerializer, and SimpleDeserialize wraps a plain
 * string as the href.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Obrovio.CMS.Http;
using Obrovio.CMS.Pages;
using Obrovio.Common;

namespace Obrovio.CMS
{
    /// <summary>
    /// هایپر لینک
    /// یک هایپر لینک را نمایش می دهد
    /// </summary>
    [Serializable]
    public class Link : ISerializable
    {
        /// <summary>
        /// Token grammar is prefix, decimal id, then LinkSufix. For example, "${Link.7}" refers to
        /// tree item 7.
        /// </summary>
        public const string LinkPrefix = "${Link.";
        public const string LinkSufix = "}";
        public const string AttachementLinkPrefix = "${Attachment.";

        private string link;
        private string title;
        private string displayLink;
        private string target;
        private string relationship;
        private string language;
        private string tooltip;
        private string media;
        private string downloadFileName;
        private string cssClass;
        private bool fileDownload;

        public Link()
        {

        }
        public Link(TreeItem treeItem)
        {
            // Builds a page token from the item id, so the href keeps working even if the page's
            // path changes.
            link = LinkPrefix + treeItem.TreeItemId.ToString() + "}";
        }
        public Link(string link, string title, string displayLink, string target)
        {
            this.link = link;
            this.title = title;
            this.displayLink = displayLink;
            this.target = target;
        }

        #region Properties

        public string Href
        {
            get { return link; }
            set { link = value; }
        }
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public string DisplayLink
        {
            get { return displayLink; }
            set { displayLink = value; }
        }
        public string Target
        {
            get { return target; }
            set { target = value; }
        }
        public string Relationship
        {
            get { return relationship; }
            set { relationship = value; }
        }
        public string Language
        {
            get { return language; }
            set { language = value; }
        }
        public string Tooltip
        {
            get { return tooltip; }
            set { tooltip = value; }
        }
        public string Media
        {
            get { return media; }
            set { media = value; }
        }
        public bool FileDownload
        {
            get { return fileDownload; }
            set { fileDownload = value; }
        }
        public string DownloadFileName
        {
            get { return downloadFileName; }
            set { downloadFileName = value; }
        }
        public string CssClass
        {
            get { return cssClass; }
            set { cssClass = value; }
        }

        #endregion

        //فرمت لینک
        //${Link.1}
        //${Attachment.61}
        public string GetHref(int languageId, IHttpContext httpContext)
        {
            // Contains, not StartsWith, so the token may sit anywhere in the href. Any text before
            // it is dropped from the result, and only text after the closing brace is kept.
            if (!string.IsNullOrEmpty(link) && link.Contains(LinkPrefix))
            {
                int st = link.IndexOf(LinkPrefix);
                // The brace is searched for only after the prefix. An unterminated token skips
                // page resolution and falls through to the attachment and raw-href checks.
                int end = link.IndexOf("}", st + LinkPrefix.Length);
                if (end > -1)
                {
                    string treeItemIdStr = link.Substring(st + LinkPrefix.Length, end - st - LinkPrefix.Length);
                    int treeItemId;
                    if (int.TryParse(treeItemIdStr, out treeItemId))
                    {
                        var city = Singleton<Pages.PagesManager>.Instance.GetPathItem(treeItemId);
                        if (city != null)
                        {
                            // Text after the token is appended to the page path. For example,
                            // "${Link.12}/news" with path "/fa/about/" gives "/fa/about/news"
                            // because the doubled slash is collapsed.
                            if (end + LinkSufix.Length < link.Length)
                            {
                                treeItemIdStr = link.Substring(end + LinkSufix.Length);
                                string path = city.GetFullPath(languageId, httpContext);
                                if (path.EndsWith("/") && treeItemIdStr.StartsWith("/")) return path + treeItemIdStr.Substring(1);
                                else return path + treeItemIdStr;
                            }
                            else
                                return city.GetFullPath(languageId, httpContext);
                        }
                    }
                }
            }

            // Also reached when a page token names an id that is unknown or does not parse. If
            // nothing resolves, the href is returned unchanged, token included.
            if (!string.IsNullOrEmpty(link) && link.Contains(AttachementLinkPrefix))
            {
                int st = link.IndexOf(AttachementLinkPrefix);
                int end = link.IndexOf("}", st + AttachementLinkPrefix.Length);
                if (end > -1)
                {
                    string attachmentIdStr = link.Substring(st + AttachementLinkPrefix.Length, end - st - AttachementLinkPrefix.Length);
                    int attachmentId;
                    if (int.TryParse(attachmentIdStr, out attachmentId))
                    {
                        var attachment = Singleton<Attachments.AttachmentsManager>.Instance.GetAttachment(attachmentId, true);
                        if (attachment != null)
                            return attachment.GetDownloadPath(languageId, httpContext);
                    }
                }
            }

            // When no href is set, an absolute http or https display text is used as the target.
            // Otherwise the raw href is returned, which may be null or empty.
            if (string.IsNullOrEmpty(link) && !string.IsNullOrEmpty(displayLink) && (displayLink.StartsWith("http://") || displayLink.StartsWith("https://"))) return displayLink;
            else return link;
        }
        public int? GetTreeItemId()
        {
            // Unlike GetHref, this needs the href to be exactly one token. It strips the prefix
            // and the last character, so "${Link.5}/x" becomes "5}/" and returns null.
            if (!string.IsNullOrEmpty(link) && link.StartsWith(LinkPrefix))
            {
                string treeItemIdStr = link.Remove(0, LinkPrefix.Length);
                treeItemIdStr = treeItemIdStr.Remove(treeItemIdStr.Length - LinkSufix.Length, LinkSufix.Length);
                int treeItemId;
                if (int.TryParse(treeItemIdStr, out treeItemId)) return treeItemId;
            }

            return null;
        }
        public TreeItem GetTreeItem(IHttpContext httpContext)
        {
            var treeItemId = GetTreeItemId();
            // A non-token href starting with "/" is resolved by matching the site path. A relative
            // path or an absolute URL yields null.
            if (!treeItemId.HasValue && !string.IsNullOrEmpty(link) && link.StartsWith("/"))
            {
                return Singleton<Pages.PagesManager>.Instance.MatchByPath(link, httpContext);
            }
            else if (treeItemId.HasValue) return Singleton<Pages.PagesManager>.Instance.GetPathItem(treeItemId.Value);
            else return null;
        }
        public int? GetAttachmentId()
        {
            // Same exact-token parsing as GetTreeItemId, but using the attachment prefix.
            if (!string.IsNullOrEmpty(link) && link.StartsWith(AttachementLinkPrefix))
            {
                string treeItemIdStr = link.Remove(0, AttachementLinkPrefix.Length);
                treeItemIdStr = treeItemIdStr.Remove(treeItemIdStr.Length - LinkSufix.Length, LinkSufix.Length);
                if (int.TryParse(treeItemIdStr, out int treeItemId)) return treeItemId;
            }

            return null;
        }

        /// <summary>
        /// Overwrites any existing href, including literal URLs and trailing path text.
        /// </summary>
        public void SetTreeItemId(int treeItemId)
        {
            this.link = LinkPrefix + treeItemId.ToString() + "}";
        }
        public void SetAttachmentId(int attachmentId)
        {
            this.link = AttachementLinkPrefix + attachmentId.ToString() + "}";
        }

        #region Serialization
        public string Serialize()
        {
            string resultStr;

            // XmlSerializer writes the public read/write properties, so Href and the other
            // settable values make up the stored form.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Link));

            MemoryStream memStream = new MemoryStream();
            xmlSerializer.Serialize(memStream, this);
            // The stream is decoded as UTF-8 to match the encoding the serializer wrote into it.
            memStream.Position = 0L;
            resultStr = Encoding.UTF8.GetString(memStream.ToArray());
            memStream.Dispose();
            memStream = null;

            return resultStr;
        }
        public static Link Deserialize(string str)
        {
            object obj;
            MemoryStream memStream = null;
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Link));

            try
            {
                // Empty input, or input that does not begin with "<", returns null instead of
                // throwing. A plain href string therefore is not read as a Link here.
                if (string.IsNullOrWhiteSpace(str)) return null;
                if (!str.StartsWith("<")) return null;

                memStream = new MemoryStream(Encoding.UTF8.GetBytes(str));
                memStream.Position = 0L;
                // DTDs are rejected and no external resources are resolved while the XML is read.
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (var xmlReader = XmlReader.Create(memStream, readerSettings))
                {
                    obj = xmlSerializer.Deserialize(xmlReader);
                }

                // The as cast yields null if the root deserializes to something other than a Link.
                if (obj != null) return obj as Link;
                return null;
            }
            catch (Exception ex) { Debugger.Debug(ex); return null; }
            finally
            {
                // The finally block also runs after the early returns, but memStream is null on
                // those paths because they happen before it is created.
                if (memStream != null) memStream.Dispose();
                memStream = null;
            }
        }
        public static Link SimpleDeserialize(string str)
        {
            // The whole input becomes the href, and title, display text and target are set to
            // empty strings.
            return new Link(str, string.Empty, string.Empty, string.Empty);
        }
        #endregion
    }
}
