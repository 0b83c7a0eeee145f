using System;

namespace Obrovio.CMS.Templates
{
	[Serializable]
    public enum ControlType : byte
	{
		/// <summary>
		/// No control: what the API reports for a container.
		/// </summary>
		None = 0,
		/// <summary>
		/// The controls start at 2, and the Literal to Link values match the obsolete
		/// TemplateControlType.
		/// </summary>
		Literal = 2,
		Text = 3,
		Image = 4,
		Link = 5,
		Checkbox = 6,
		/// <summary>
		/// Spelled "Nummeric" as it stands; renaming it would change the serialized name.
		/// </summary>
		NummericValue = 7,
		DateTimePicker = 8,
		Menu = 9,
		Slider = 10,
		EMailSelector = 11,
		NewsletterSelector = 12,
		TemplateSelector = 13,
		DropDownList = 14,
		ColorPicker = 15,
		TreeItemsList = 16,
		DocumentTemplateSelector = 17,
		SitemapList = 18,
		MediaPlayer = 19,
	}
}
