/*
 * Runs CMS helpers in process, with no database: URL parsing and rebuilding, language filtering of
 * workflow history, the XML importer and exporter used as a pair, text and path utilities, and the
 * embedded error page. The XML tests build input by hand or with the exporter and read it back the
 * way templates read their sections.
 */
using System.Data;
using System.Text;
using System.Xml;
using Obrovio.CMS.Pages;
using Obrovio.CMS.Security;
using Obrovio.CMS.Templates;
using Obrovio.CMS.Workflows;
using Obrovio.CMS.Xml;
using Xunit;

namespace Obrovio.CMS.Tests;

public class InProcessTests
{
    [Fact]
    public void UrlBuilderParsesAndRebuildsUrlWithQueryStrings()
    {
        // Url holds only the path, without host, port or query, and the indexer returns query
        // values already decoded, so %20 comes back as a space.
        var url = new UrlBuilder("https://example.com:8443/a/b?x=1&y=a%20b");

        Assert.True(url.Ssl);
        Assert.Equal("example.com", url.HostName);
        Assert.Equal(8443, url.HostPort);
        Assert.Equal("/a/b", url.Url);
        Assert.Equal("a b", url["y"]);

        // An existing key is replaced in place and a new key goes after the others; on output a
        // space is written as + and & as %26.
        url["x"] = "2";
        url["z"] = "&";
        Assert.Equal("https://example.com:8443/a/b?x=2&y=a+b&z=%26", url.ToString());
    }

    [Fact]
    public void UrlBuilderKeepsPathAndQueryOfRelativeUrl()
    {
        var url = new UrlBuilder("a/b?x=1");

        Assert.Equal(string.Empty, url.HostName);
        Assert.Equal("a/b", url.Url);
        Assert.Equal("1", url["x"]);
    }

    [Fact]
    public void WorkflowHistoryTakesOnlyItsOwnLanguages()
    {
        Guid own = Guid.NewGuid();
        var histories = new DataTable();
        foreach (string c in new[] { "WFH_WorkflowHistoryId", "WKF_WorkflowId", "TIT_TreeItemId", "TIH_TreeItemHistoryId", "USR_UserId", "WFH_Notes", "WFH_DateCreated", "WFH_DateResult", "WFH_Result" })
            histories.Columns.Add(c);
        // The history row's id matches only the first language row; the second has a fresh id and
        // language 2, which must be left out.
        histories.Rows.Add(own.ToString(), 1, 2, 3, 4, "", DateTime.Now.ToString("o"), null, null);
        var languages = new DataTable();
        languages.Columns.Add("WFH_WorkflowHistoryId");
        languages.Columns.Add("LNG_LanguageId");
        languages.Rows.Add(own.ToString(), 1);
        languages.Rows.Add(Guid.NewGuid().ToString(), 2);

        Assert.Equal(new[] { 1 }, new WorkflowHistory(histories.Rows[0], languages).LanguageIds);
    }

    [Fact]
    public void ImporterReadsNextElementAfterAttributesAndKeepsSectionsInOrder()
    {
        const string xml = "<cms:TemplateControl xmlns:cms=\"x\" cms:Id=\"5\"><cms:Order>3</cms:Order>"
            + "<cms:TemplateControlDefaults><cms:Defaults cms:LanguageId=\"1\"><cms:Value>v</cms:Value></cms:Defaults></cms:TemplateControlDefaults>"
            + "<cms:ClassName>cls</cms:ClassName></cms:TemplateControl>";
        XmlReader Open() { var r = XmlReader.Create(new StringReader(xml)); r.MoveToContent(); return r; }
        var importer = new Importer(Open());
        // Read yields a pair whose Value is the local name without the cms prefix; after
        // GetAttributes the next Read moves on to the first child, Order.
        Assert.Equal("TemplateControl", importer.Read().Value);
        Assert.Equal("5", importer.GetAttributes()["Id"]);
        Assert.Equal("Order", importer.Read().Value);

        // The null is cast to Template to choose that constructor, and the defaults read below are
        // keyed by their LanguageId, 1.
        var control = new TemplateControl((Template)null);
        ((ICmsXmlSerializable)control).ReadXml(new Importer(Open()));
        Assert.Equal("v", control.Defaults[1].Value);
        Assert.Equal("cls", control.ClassName);

        // An imported default is written again on export, and its clone keeps the control's id.
        var exporter = new Exporter();
        exporter.StartDocument();
        exporter.StartObjectSection(CmsObjectType.Template);
        ((ICmsXmlSerializable)control.Defaults[1]).WriteXml(exporter);
        // The value is expected inside a CDATA section, so the check looks for v followed by its
        // closing ]]>.
        Assert.Contains("[v]]>", exporter.EndDocument());
        Assert.Equal(5, Assert.IsType<TemplateControlDefaults>(control.Defaults[1].Clone()).TemplateControlId);
    }

    [Fact]
    public void ASectionTheExporterWritesIsFoundByTheImporter()
    {
        // As TemplatesManager.ExportToXml writes a template and ReadFromXml looks for it.
        var exporter = new Exporter();
        exporter.StartDocument();
        exporter.StartObjectSection(CmsObjectType.Template);
        exporter.WriteStartElement("TemplateItem");
        exporter.WriteAttribute("Id", 7);
        exporter.EndObjectSection();
        var importer = new Importer(new MemoryStream(Encoding.Unicode.GetBytes(exporter.EndDocument())));

        Assert.Equal(new KeyValuePair<bool, CmsObjectType>(true, CmsObjectType.Template), importer.ReadDocumentElement());
        // As Template.ReadXml walks the section.
        var section = importer.GetSubTreeImporter();
        var node = section.Read();
        // Nodes are skipped until TemplateItem; a false Key ends the loop at the end of the
        // section.
        while (node.Key && node.Value != "TemplateItem")
            node = section.Read();
        Assert.Equal("7", section.GetAttributes()["Id"]);
    }

    /// <summary>
    /// The second of two spaces becomes &amp;nbsp;, CRLF becomes &lt;br /&gt;, markup characters
    /// become entities, characters past ASCII become numeric references, and null gives an empty
    /// string.
    /// </summary>
    [Theory]
    [InlineData("a  b\r\n<c> & \"d\"", "a &nbsp;b<br />&lt;c&gt; &amp; &quot;d&quot;")]
    [InlineData("\u00e9\u00a0", "&#233;&#160;")]
    [InlineData(null, "")]
    public void FormatPlainTextAsHtml(string text, string html)
    {
        Assert.Equal(html, WebUtility.FormatPlainTextAsHtml(text));
    }

    /// <summary>
    /// A trailing slash on the first path is not doubled, a second path starting with / replaces
    /// the first, and an empty first path gives the second unchanged.
    /// </summary>
    [Theory]
    [InlineData("a", "b", "a/b")]
    [InlineData("a/", "b", "a/b")]
    [InlineData("a", "/b", "/b")]
    [InlineData("", "b", "b")]
    public void VirtualPathCombine(string path1, string path2, string combined)
    {
        Assert.Equal(combined, WebUtility.VirtualPathCombine(path1, path2));
    }

    [Fact]
    public void UrlEncodeAndDecodeRoundTripBlanksAndPlus()
    {
        string encoded = WebUtility.UrlEncode("a b+c&d");
        // Space becomes +, + becomes %2b in lower-case hex, & becomes %26, and decoding reverses
        // all three.
        Assert.Equal("a+b%2bc%26d", encoded);
        Assert.Equal("a b+c&d", WebUtility.UrlDecode(encoded));
    }

    [Fact]
    public void InternalErrorPageRendersFromTheEmbeddedResources()
    {
        string html = new CmsInternalErrorPage().Render();

        Assert.Contains("<title>Site not ready</title>", html);
        Assert.Contains("<h1 id=\"lblTitle\">Site not ready</h1>", html);
        Assert.Contains("cannot reach its database.</p>", html);
    }
}
