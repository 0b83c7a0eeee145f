namespace Obrovio.CMS.Templates
{
	/// <summary>
	/// Interface for keeping data in TemplateDataValue caches. Each value represents data as it should be send to file templates,
	/// by using this interface we can implement always the same way of accessing data, nevertheless as long file templates use language
	/// templates or simple controls.
	/// </summary>
	public interface ITemplateControlValue
    {
        /// <summary>
        /// Each nullable member holds the value in one form; null means the control does not supply
        /// that form.
        /// </summary>
        string Value { get; }

        System.DateTime? Date { get; }

        int? Ident { get; }

        bool? State { get; }

		/// <summary>
		/// Extra options attached to the control value.
		/// </summary>
		XmlCustomOptions MetaData { get; }

        string Text { get; }

        string ControlId { get; }

		/// <summary>
		/// Language the value belongs to, so one control can hold one value per language.
		/// </summary>
		int LanguageId { get; }
    }
}
