/*
 * Builds an internal error page from an embedded HTML resource, finding its labels by element id.
 * Render fills them with the not-ready title and description, the current time and the executing
 * assembly's version, leaving DebugInfo as the caller set it.
 */
using System;
using System.Reflection;
using HtmlAgilityPack;
using Obrovio.CMS.Properties;

namespace Obrovio.CMS.Pages
{
    public class CmsInternalErrorPage : HtmlPageBase
    {
        public CmsInternalErrorPage()
            : base(Properties.Resources.CmsInternalError)
        {
        }

        public HtmlNode Label_Description => htmlDocument.GetElementbyId("lblDescription");
        public HtmlNode Label_Version => htmlDocument.GetElementbyId("lblVersion");
        public HtmlNode Label_Title => htmlDocument.GetElementbyId("lblTitle");
        /// <summary>
        /// Each label getter returns null when the resource has no element with that id, and
        /// DebugInfo would then throw.
        /// </summary>
        public HtmlNode Label_Debug => htmlDocument.GetElementbyId("litDbg");

        public String DebugInfo
        {
            get { return Label_Debug.InnerHtml; }
            set { Label_Debug.InnerHtml = value; }
        }

        public override string Render()
        {
            Title = ErrorStrings.NotReady_Title;
            Label_Title.InnerHtml = ErrorStrings.NotReady_Title;
            Label_Description.InnerHtml = ErrorStrings.NotReady_Description + ".";
            Label_Version.InnerHtml = String.Format("{0}, Obrovio CMS {1}",
                DateTime.Now.ToString(),
                Assembly.GetExecutingAssembly().GetName().Version.ToString());
            return base.Render();
        }
    }
}
