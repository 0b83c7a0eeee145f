using System;

namespace HtmlAgilityPack
{
	/// <summary>
	/// Flags that describe the behavior of an HTML element.
	/// </summary>
	[Flags]
	public enum HtmlElementFlag
	{
		/// <summary>
		/// The element content is treated as character data.
		/// </summary>
		CData = 1,
		/// <summary>
		/// The element is empty.
		/// </summary>
		Empty = 2,
		/// <summary>
		/// The element is closed.
		/// </summary>
		Closed = 4,
		/// <summary>
		/// The element can overlap other elements.
		/// </summary>
		CanOverlap = 8
	}
}
