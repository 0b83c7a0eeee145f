namespace HtmlAgilityPack
{
	/// <summary>
	/// Represents a valid Html node type.
	/// </summary>
	public enum HtmlNodeType
	{
		/// <summary>
		/// The root of the document.
		/// </summary>
		Document,
		/// <summary>
		/// An element.
		/// </summary>
		Element,
		/// <summary>
		/// An HTML comment.
		/// </summary>
		Comment,
		/// <summary>
		/// A text node.
		/// </summary>
		Text,
	}
}
