/*
 * Holds a template's name and description in one language, with a back-reference to the template
 * that binary serialization skips and only this assembly can set.
 */
using System;
using Obrovio.CMS;

namespace Obrovio.CMS.Templates
{
	[Serializable]
	public class TemplateDescription : LangDescription
	{
		[NonSerialized]
		Template template;
		#region Constructors

		public TemplateDescription(int languageId, string name, string description)
			: base(languageId, name, description)
		{
			template = null;
		}

		#endregion

		#region Public Properties
		public Template Template
		{
			get { return template; }
			internal set { template = value; }
		}
		#endregion
	}
}
