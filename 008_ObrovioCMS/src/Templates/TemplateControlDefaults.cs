/*
 * Holds a control's default value for one language. It extends TemplateControlValue with the
 * control id, the language and an XmlStringOptions string. The control id is either stored as a
 * number or, when none was given, read from the linked TemplateControl's ControlId. tplCtrl is
 * excluded from binary serialization, so a deserialized default keeps only a stored id.
 */
using System;
using Obrovio.CMS.Xml;

namespace Obrovio.CMS.Templates
{
	[Serializable]
	public class TemplateControlDefaults : TemplateControlValue
	{
		/// <summary>
		/// Null means TemplateControlId resolves the id through tplCtrl.
		/// </summary>
		int? templateControlId;
		int languageId;
		[NonSerialized]
		internal TemplateControl tplCtrl;

		#region Internal Constructors

		/// <summary>
		/// Used by TemplateControl.ReadXml. The base parameterless constructor marks the value
		/// empty until ReadXml fills it.
		/// </summary>
		internal TemplateControlDefaults(int? templateControlId, int languageId, TemplateControl tplCtrl)
		{
			this.templateControlId = templateControlId;
			this.languageId = languageId;
			this.tplCtrl = tplCtrl;
		}
		#endregion

		#region Public Constructors

		/// <summary>
		/// The base ControlId is the number as a string. The text argument goes to
		/// XmlStringOptions, and the base Text starts empty.
		/// </summary>
		public TemplateControlDefaults(int templateControlId, int languageId, string value, DateTime? date, int? ident, bool? state, string meta, string text)
			: base(templateControlId.ToString(), languageId, value, date, ident, state, meta, string.Empty)
		{
			this.tplCtrl = null;

			this.templateControlId = templateControlId;
			this.languageId = languageId;
			XmlStringOptions = text;
		}

		/// <summary>
		/// The base ControlId here is the control's name, not a number, and the id is resolved
		/// later through tplCtrl.
		/// </summary>
		public TemplateControlDefaults(TemplateControl tplCtrl, int languageId, string value, DateTime? date, int? ident, bool? state, string meta, string text)
			: base(tplCtrl.ControlName, languageId, value, date, ident, state, meta, string.Empty)
		{
			this.tplCtrl = tplCtrl;
			this.templateControlId = null;
			this.languageId = languageId;
			XmlStringOptions = text;
		}

		/// <summary>
		/// Sets neither an id nor a link, so one of them must be assigned before TemplateControlId
		/// is read.
		/// </summary>
		internal TemplateControlDefaults(int languageId, string value, DateTime? date, int? ident, bool? state, string meta, string text)
			: base(string.Empty, languageId, value, date, ident, state, meta, string.Empty)
		{
			this.tplCtrl = null;
			this.templateControlId = null;
			this.languageId = languageId;
			XmlStringOptions = text;
		}

		#endregion

		#region Public Properties
		public int TemplateControlId
		{
			get
			{
				if (templateControlId.HasValue)
					return templateControlId.Value;
				// A linked control that has no database id yet gives 0.
				return tplCtrl.ControlId.GetValueOrDefault();
			}
			set { templateControlId = value; }
		}
		public int LanguageId
		{
			get { return languageId; }
			set { languageId = value; }
		}
		public string XmlStringOptions
		{
			get;
			set;
		}
		#endregion

		internal TemplateControlDefaults() { }
		/// <summary>
		/// A source of this type passes on its id, link and options. Any other source has its
		/// ControlId parsed, so "42" gives 42, while a control name leaves the id null.
		/// </summary>
		internal TemplateControlDefaults(ITemplateControlValue obj) : base(obj.ControlId, obj.LanguageId, obj.Value, obj.Date, obj.Ident, obj.State, obj.MetaData, obj.Text)
		{
			this.languageId = obj.LanguageId;
			TemplateControlDefaults src = obj as TemplateControlDefaults;
			if (src != null)
			{
				this.templateControlId = src.templateControlId;
				this.tplCtrl = src.tplCtrl;
				XmlStringOptions = src.XmlStringOptions;
			}
			else
			{
				int id;
				if (int.TryParse(obj.ControlId, out id))
					this.templateControlId = id;
			}
		}

		/// <summary>
		/// Clones through the copy constructor so the clone stays a TemplateControlDefaults.
		/// </summary>
		public override object Clone()
		{
			return new TemplateControlDefaults(this);
		}
	}
}
