using System.Text;
using Obrovio.CMS.Pages;
using Xunit;

namespace Obrovio.CMS.Tests;

public class InProcessTests
{
    [Fact]
    public void UrlBuilderParsesAndRebuildsUrlWithQueryStrings()
    {
        var url = new UrlBuilder("https://example.com:8443/a/b?x=1&y=a%20b");

        Assert.True(url.Ssl);
        Assert.Equal("example.com", url.HostName);
        Assert.Equal(8443, url.HostPort);
        Assert.Equal("/a/b", url.Url);
        Assert.Equal("a b", url["y"]);

        url["x"] = "2";
        url["z"] = "&";
        Assert.Equal("https://example.com:8443/a/b?x=2&y=a+b&z=%26", url.ToString());
    }

    [Theory]
    [InlineData("a  b\r\n<c> & \"d\"", "a &nbsp;b<br />&lt;c&gt; &amp; &quot;d&quot;")]
    [InlineData("\u00e9\u00a0", "&#233;&#160;")]
    [InlineData(null, "")]
    public void FormatPlainTextAsHtml(string text, string html)
    {
        Assert.Equal(html, WebUtility.FormatPlainTextAsHtml(text));
    }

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
