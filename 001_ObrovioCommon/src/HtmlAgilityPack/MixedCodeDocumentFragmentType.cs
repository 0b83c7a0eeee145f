namespace HtmlAgilityPack
{
    /// <summary>
    /// Represents mixed code and document fragment.
    /// Each mixed code and document fragment is of one of these types
    /// </summary>
    public enum MixedCodeDocumentFragmentType
    {
        /// <summary>
        /// Represents mixed code and document fragment type as &lt;% %&gt; or &lt;% %&gt; based on type.
        /// </summary>
        Code,
        /// <summary>
        /// Represents mixed code and document fragment type as plain text
        /// </summary>
        Text
    }
}
