/*
 * Holds a template control's name and description in one language, with a back-reference to the
 * control that both binary serialization and XmlSerializer leave out.
 */
using System;
using System.Xml.Serialization;
using Obrovio.CMS;

namespace Obrovio.CMS.Templates
{
	[Serializable]
	public class TemplateControlDescription : LangDescription
	{
		[NonSerialized]
		TemplateControl templateControl;
		#region Constructors

		public TemplateControlDescription(int languageId, string name, string description)
			: base(languageId, name, description)
		{
			templateControl = null;
		}

		#endregion

		#region Public Properties
		[XmlIgnore]
		public TemplateControl TemplateControl
		{
			get { return templateControl; }
			internal set { templateControl = value; }
		}
		#endregion
	}
}
