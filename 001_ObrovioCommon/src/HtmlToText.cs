using System.Text;
using HtmlAgilityPack;

namespace Obrovio.Common;

internal class HtmlToText
{
	private HtmlDocument document;

	/// <summary>
	/// One document is reloaded on each call, so one instance must not convert on several threads
	/// at once.
	/// </summary>
	internal HtmlToText()
	{
		this.document = new HtmlDocument();
	}

	internal string ConvertHtmlToText(string html)
	{
		document.LoadHtml(html);
		var sb = new StringBuilder();
		this.ConvertTo(this.document.DocumentNode, sb);
		return sb.ToString();
	}

	internal void ConvertTo(HtmlNode node, StringBuilder outText)
	{
		switch (node.NodeType)
		{
			case HtmlNodeType.Comment:
				// don't output comments
				break;
			case HtmlNodeType.Document:
				ConvertContentTo(node, outText);
				break;
			case HtmlNodeType.Text:
				// Text under script or style is code, not visible content.
				string parentName = node.ParentNode.Name;
				if ((parentName == "script") || (parentName == "style"))
					break;
				// script and style must not be output
				string? text = ((HtmlTextNode) node).Text;
				// is it in fact a special closing node output as text?
				if (HtmlNode.IsOverlappedClosingElement(text))
					break;
				// check the text is meaningful and not a bunch of empty whitespaces
				if (text.Trim().Length > 0) outText.Append(HtmlEntity.DeEntitize(text));
				// Whitespace-only text is dropped, so "<b>a</b> <i>b</i>" yields "ab".
				break;
			case HtmlNodeType.Element:
				switch (node.Name)
				{
					// Only <p> starts a new line. Other block tags such as div or br add no break.
					case "p":
						outText.AppendLine();
						break;
				}

				if (node.HasChildNodes)
				{
					ConvertContentTo(node, outText);
				}

				break;
		}
	}

	private void ConvertContentTo(HtmlNode node, StringBuilder outText)
	{
		foreach (var subnode in node.ChildNodes) ConvertTo(subnode, outText);
	}
}
