using System;

namespace HtmlAgilityPack
{
	/// <summary>
	/// Represents an HTML attribute value quote character.
	/// </summary>
	public enum AttributeValueQuote
	{
		/// <summary>
		/// Single quote character: '.
		/// </summary>
		SingleQuote,
		/// <summary>
		/// Double quote character: ".
		/// </summary>
		DoubleQuote,
	}
}
