/*
 * Base for pages built from an HTML template held as bytes. The constructor parses the template
 * with HtmlAgilityPack, subclasses fill in its nodes, and Render serializes the document back to a
 * string.
 */
using System;
using System.IO;
using System.Text;
using HtmlAgilityPack;

namespace Obrovio.CMS.Pages
{
    public abstract class HtmlPageBase
    {
        protected HtmlDocument htmlDocument;

        protected HtmlPageBase(Byte[] bytes)
        {
            htmlDocument = new HtmlDocument();
            // The bytes are decoded with the process's default encoding before parsing.
            htmlDocument.LoadHtml(Encoding.Default.GetString(bytes, 0, bytes.Length));
        }

        /// <summary>
        /// Gets the Head Node
        /// </summary>
        public HtmlNode Head => htmlDocument.DocumentNode.SelectSingleNode("/html/head");

        /// <summary>
        /// Gets the Body Node
        /// </summary>
        public HtmlNode Body => htmlDocument.DocumentNode.SelectSingleNode("/html/body");

        /// <summary>
        /// Reading this creates and appends a title element when the head has none, so even the
        /// Title getter can change the document; a template without a head node throws here.
        /// </summary>
        protected HtmlNode TitleElement
        {
            get
            {
                HtmlNode title = Head.Element("title");
                if (title == null)
                {
                    title = htmlDocument.CreateElement("title");
                    Head.AppendChild(title);
                }

                return title;
            }
        }

        public String Title
        {
            get { return TitleElement.InnerHtml; }
            set { TitleElement.InnerHtml = value; }
        }

        public virtual String Render()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (StreamWriter sw = new StreamWriter(ms, new UTF8Encoding(false)))
                {
                    // AutoFlush pushes each write through to the memory stream, so its length and
                    // bytes are complete when read back below.
                    sw.AutoFlush = true;

                    htmlDocument.Save(sw);

                    ms.Position = 0;
                    Int32 length = (Int32) ms.Length;
                    Byte[] bytes = new Byte[length];
                    ms.Read(bytes, 0, length);

                    // The HTML is written as UTF-8 without a byte order mark and is read back
                    // as UTF-8, so non-ASCII text round-trips on every platform.
                    return Encoding.UTF8.GetString(bytes);
                }
            }
        }
    }
}
