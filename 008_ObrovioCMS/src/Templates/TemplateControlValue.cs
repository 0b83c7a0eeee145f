/*
 * Holds a control's value in one language: a string value plus an optional date, number, flag,
 * metadata options and plain text. Setters set isModified and clear IsEmpty only when the value
 * changes, except MetaData, which always sets them. Constructors therefore reset isModified after
 * assigning, and the parameterless constructor marks the value empty. Text is derived on demand
 * from the HTML in Value. WriteXml writes only the parts that are set, and ReadXml fills the
 * fields directly.
 */
using System;
using Obrovio.CMS.Xml;

namespace Obrovio.CMS.Templates
{
	[Serializable]
	public class TemplateControlValue : ITemplateControlValue, ICmsXmlSerializable, ICloneable
	{
		/// <summary>
		/// Set by the setters and cleared at the end of the filling constructors. GetHashCode
		/// includes it, but Equals does not compare it.
		/// </summary>
		protected bool isModified;
		string value;
		DateTime? date;
		int? ident;
		bool? state;
		XmlCustomOptions metaData;

		/// <summary>
		/// text and controlId are lost in binary deserialization. After that, Text is rebuilt from
		/// value on its next read.
		/// </summary>
		[NonSerialized]
		string text;
		[NonSerialized]
		string controlId;

		int languageId;

		/// <summary>
		/// Reads obj.Text, which may convert obj's HTML value to text as a side effect.
		/// </summary>
		public TemplateControlValue(ITemplateControlValue obj) : 
			this(obj.ControlId, obj.LanguageId, obj.Value, obj.Date, obj.Ident, obj.State, obj.MetaData, obj.Text) { }
		/// <summary>
		/// Assigns through the setters for their change checks, then resets isModified so a new
		/// instance reads as unmodified.
		/// </summary>
		internal TemplateControlValue(string controlId, int languageId, string value, DateTime? date, int? ident, bool? state, XmlCustomOptions meta, string text)
		{
			this.controlId = controlId;
			this.languageId = languageId;
			this.Value = value;
			this.Date = date;
			this.Ident = ident;
			this.State = state;
			this.MetaData = meta;
			this.Text = text;
			isModified = false;
			IsEmpty = false;
		}
		
		internal TemplateControlValue(string controlId, int languageId, string value, DateTime? date, int? ident, bool? state, string meta, string text)
		{
			this.controlId = controlId;
			this.languageId = languageId;
			this.Value = value;
			this.Date = date;
			this.Ident = ident;
			this.State = state;
			// Parses the metadata string into options, unlike the overload above, which takes
			// options that are already built.
			this.MetaData = XmlCustomOptions.Deserialize(meta);
			this.Text = text;
			isModified = false;
			IsEmpty = false;
		}

		internal TemplateControlValue()
		{
			IsEmpty = true;
		}

		public bool IsEmpty
		{
			get;
			set;
		}

		public virtual object Clone()
		{
			return new TemplateControlValue(this);
		}

		public string Value
		{
			get { return value; }
			set
			{
				// An equal string leaves isModified and IsEmpty untouched.
				if (Value != value)
				{
					this.value = value;
					isModified = true;
					IsEmpty = false;
				}
			}
		}

		public DateTime? Date
		{
			get { return date; }
			set
			{
				if (date != value)
				{
					date = value;
					isModified = true;
					IsEmpty = false;
				}
			}
		}

		public int? Ident
		{
			get { return ident; }
			set
			{
				if (ident != value)
				{
					ident = value;
					isModified = true;
					IsEmpty = false;
				}
			}
		}

		public bool? State
		{
			get { return state; }
			set
			{
				if (state != value)
				{
					state = value;
					isModified = true;
					IsEmpty = false;
				}
			}
		}

		public XmlCustomOptions MetaData
		{
			get { return metaData; }
			set
			{
				// Sets the flags without comparing, even when the same instance is assigned.
				metaData = value;
				isModified = true;
				IsEmpty = false;
			}
		}

		public string Text
		{
			get
			{
				// Converts only when no text is set and value is non-empty, and caches the result
				// in text. A later change to value does not redo the conversion.
				if (string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(value))
				{
					Common.HtmlToText htt = new Obrovio.Common.HtmlToText();
					text = htt.ConvertHtmlToText(value);
					htt = null;
				}
				return text;
			}
			set
			{
				if (text != value)
				{
					text = value;
					isModified = true;
					IsEmpty = false;
				}
			}
		}

		public string ControlId
		{
			get { return controlId; }
			set { controlId = value; }
		}

		public int LanguageId
		{
			get { return languageId; }
			set { languageId = value; }
		}

		/// <summary>
		/// Picks the first non-empty of Value, Text, Date and Ident, and ignores State and
		/// MetaData. For example, with no value or text and Date set, it returns the date string.
		/// </summary>
		public override string ToString()
		{
			if (!string.IsNullOrEmpty(Value))
				return Value.ToString();
			else if (!string.IsNullOrEmpty(Text))
				return text.ToString();
			else if (Date.HasValue)
				return Date.Value.ToString();
			else if (Ident.HasValue)
				return Ident.Value.ToString();
			else
				return string.Empty;
		}

		public override int GetHashCode()
		{
			int hash = 17;
			hash = hash * 23 + isModified.GetHashCode();
			hash = hash * 23 + (value != null ? value.GetHashCode() : 0);
			hash = hash * 23 + (date.HasValue ? date.GetHashCode() : 0);
			hash = hash * 23 + (ident.HasValue ? ident.GetHashCode() : 0);
			hash = hash * 23 + (state.HasValue ? state.GetHashCode() : 0);
			hash = hash * 23 + (metaData != null ? metaData.GetHashCode() : 0);
			hash = hash * 23 + (text != null ? text.GetHashCode() : 0);
			return hash;			
		}

		/// <summary>
		/// Compares value, date, ident, state, metadata and text. ControlId, LanguageId, IsEmpty
		/// and isModified are not compared.
		/// </summary>
		public bool Equals(TemplateControlValue value)
		{
			if (value == null)
				return false;

			if (ReferenceEquals(this, value))
				return true;

			if (object.Equals(this.value, value.value) && date.Equals(value.date) && ident.Equals(value.ident) && state.Equals(value.state) && object.Equals(metaData, value.metaData) && object.Equals(text, value.text))
			{
				if (value.MetaData != null && MetaData != null)
					return MetaData.Equals(value.MetaData);

				if (value.MetaData == null && MetaData == null)
					return true;
			}

			return false;
		}

		public override bool Equals(object obj)
		{
			TemplateControlValue value = obj as TemplateControlValue;
			if (value == null)
				return false;
			return Equals(value);
		}

		/// <summary>
		/// Converts through ToString, so a null instance throws NullReferenceException.
		/// </summary>
		public static implicit operator string(TemplateControlValue tcv)
		{
			return tcv.ToString();
		}

		const string XmlDate = "Date";
		const string XmlIdent = "Ident";
		const string XmlState = "State";
		const string XmlValue = "Value";
		const string XmlMetaData = "MetaData";
		const string XmlText = "Text";

		/// <summary>
		/// An empty value writes nothing. The Date is written as its tick count, which ReadXml
		/// turns back into a DateTime.
		/// </summary>
		void ICmsXmlSerializable.WriteXml(Exporter xmlExporter)
		{
			if (!IsEmpty)
			{
				if (Date.HasValue)
					xmlExporter.WriteElement(XmlDate, Date.Value.Ticks);

				if (Ident.HasValue)
					xmlExporter.WriteElement(XmlIdent, Ident.Value);

				if (State.HasValue)
					xmlExporter.WriteElement(XmlState, State.Value);

				if (!string.IsNullOrEmpty(Value))
					xmlExporter.WriteCData(XmlValue, Value);

				if (MetaData != null)
					xmlExporter.WriteCData(XmlMetaData, MetaData.Serialize());

				// Reads through the Text getter, so text derived from the HTML in Value is
				// exported as well.
				if (!string.IsNullOrEmpty(Text))
					xmlExporter.WriteCData(XmlText, Text);
			}
		}

		/// <summary>
		/// Assigns the fields directly, bypassing the setters, so an import leaves isModified
		/// unchanged. An element read marks the value non-empty, so WriteXml writes it again.
		/// </summary>
		void ICmsXmlSerializable.ReadXml(Importer xmlImporter)
		{
			var eleData = xmlImporter.Read();
			while (eleData.Key)
			{
				IsEmpty = false;
				if (eleData.Value == XmlDate)
				{
					// Unparseable content keeps the previous field value.
					if (long.TryParse(xmlImporter.ReadElementContentAsString(), out long result))
						date = new DateTime(result);
				}
				if (eleData.Value == XmlIdent)
				{
					if (int.TryParse(xmlImporter.ReadElementContentAsString(), out int result))
						ident = result;
				}
				if (eleData.Value == XmlState)
				{
					if (bool.TryParse(xmlImporter.ReadElementContentAsString(), out bool result))
						state = result;
				}
				if (eleData.Value == XmlValue)
					value = xmlImporter.ReadElementContentAsString();
				if (eleData.Value == XmlMetaData)
				{
					metaData = XmlCustomOptions.Deserialize(xmlImporter.ReadElementContentAsString());
				}
				if (eleData.Value == XmlText)
					text = xmlImporter.ReadElementContentAsString();

				eleData = xmlImporter.Read();
			}//while (eleData.Key)
		}
	}
}
