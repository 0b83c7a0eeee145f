namespace HtmlAgilityPack
{
	/// <summary>
	/// Error code for a parsing error.
	/// </summary>
	public enum HtmlParseErrorCode
	{
		/// <summary>
		/// A tag was not closed.
		/// </summary>
		TagNotClosed = 0,
		/// <summary>
		/// A tag was not opened.
		/// </summary>
		TagNotOpened = 1,
		/// <summary>
		/// The charset did not match.
		/// </summary>
		CharsetMismatch = 2,
		/// <summary>
		/// An end tag was not required.
		/// </summary>
		EndTagNotRequired = 3,
		/// <summary>
		/// An end tag is invalid here.
		/// </summary>
		EndTagInvalidHere = 4,
	}
}
