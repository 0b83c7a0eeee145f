/*
 * Holds one control of a template: where it sits in the control tree (parent id and order), its
 * kind, its binding and its API availability, plus a description and a default value for each
 * language. Controls built from stored data carry a controlId and templateId. Controls built in
 * memory or read from XML carry only a temporary id and take their template id from the owning
 * Template. WriteXml writes the scalar settings, then a defaults block and a descriptions block.
 * ReadXml reads Id and ParentId from the current element's attributes, then walks its children and
 * builds new dictionaries for defaults and descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Obrovio.CMS.Enums;
using Obrovio.CMS.Xml;

namespace Obrovio.CMS.Templates
{
	[Serializable]
	public class TemplateControl : ICmsXmlSerializable
	{
		/// <summary>
		/// Stays null for controls created with a temporary id. TemplateControlDefaults falls back
		/// to this value through its tplCtrl link.
		/// </summary>
		int? controlId;
		int? templateId;
		int? parentControlId;
		int order;
		string controlName;
		bool isContainer;
		ControlType controlType;
		string className;
		MetaBinding metaBinding;
		TemplateControlAvailability? apiAvailability;

		Template template;
		Dictionary<int, TemplateControlDescription> descriptions;

		/// <summary>
		/// Identifies the control while it has no controlId. The public constructor sets it, and
		/// ReadXml sets it from the Id attribute. ReadXml also passes it to each default it
		/// creates.
		/// </summary>
		internal int? tempControlId;

		#region Constructors

		/// <summary>
		/// Leaves descriptions and Defaults null, so Descriptions, GetDescription and WriteXml need
		/// a ReadXml that filled both blocks first.
		/// </summary>
		internal TemplateControl(Template template)
		{
			this.template = template;
		}

		/// <summary>
		/// Builds a control from stored ids. Both the tempControlId and the owning template stay
		/// unset here, so TemplateId relies on the stored templateId.
		/// </summary>
		internal TemplateControl(int controlId, int templateId, int? parentControlId, int order, string controlName, bool isContainer, ControlType controlType, string className, MetaBinding metaBinding, TemplateControlAvailability? apiAvailability, IEnumerable<TemplateControlDescription> descriptions)
		{
			this.tempControlId = null;
			this.controlId = controlId;
			this.templateId = templateId;
			this.parentControlId = parentControlId;
			this.order = order;
			this.controlName = controlName;
			this.isContainer = isContainer;
			this.controlType = controlType;
			this.className = className;
			this.metaBinding = metaBinding;
			this.apiAvailability = apiAvailability;
			// ToDictionary throws if descriptions is null or if two descriptions share an
			// AdminLanguageId.
			this.descriptions = descriptions.ToDictionary(key => key.AdminLanguageId);
		}

		/// <summary>
		/// Builds a control in memory with only a temporary id. TemplateId then resolves through
		/// tpl, because templateId is null.
		/// </summary>
		public TemplateControl(Template tpl, int tempControlId, int? parentControlId, int order, string controlName, bool isContainer, ControlType controlType, string className, MetaBinding metaBinding, TemplateControlAvailability? apiAvailability, IEnumerable<TemplateControlDescription> descriptions, IEnumerable<TemplateControlDefaults> defaults)
		{
			this.tempControlId = tempControlId;
			this.controlId = null;
			this.templateId = null;

			template = tpl;
			this.parentControlId = parentControlId;
			this.order = order;
			this.controlName = controlName;
			this.isContainer = isContainer;
			this.controlType = controlType;
			this.className = className;
			this.metaBinding = metaBinding;
			this.apiAvailability = apiAvailability;
			this.descriptions = descriptions.ToDictionary(key => key.AdminLanguageId);

			if (defaults != null)
			{
				// Links each default back to this control, so its TemplateControlId getter can
				// fall back to this control's ControlId.
				defaults.ToList().ForEach(d => d.tplCtrl = this);
				// Defaults is keyed by language, and a duplicate LanguageId throws. When defaults
				// is null, Defaults stays null.
				Defaults = defaults.ToDictionary(key => key.LanguageId);
			}
		}
		#endregion

		#region Public Properties
		public int? ControlId
		{
			get { return controlId; }
			internal set { controlId = value; }
		}
		public int TemplateId
		{
			get
			{
				int? result = templateId;
				// Prefers the stored id. Otherwise it reads the owning template's id, and Value
				// throws when that is null too.
				return result ?? template.TemplateId.Value;
			}
			set { templateId = value; }
		}
		public int? ParentControlId
		{
			get { return parentControlId; }
			set { parentControlId = value; }
		}
		public int Order
		{
			get { return order; }
			set { order = value; }
		}
		public string ControlName
		{
			get { return controlName; }
			set { controlName = value; }
		}
		public bool IsContainer
		{
			get { return isContainer; }
			set { isContainer = value; }
		}
		public ControlType ControlType
		{
			get { return controlType; }
			set { controlType = value; }
		}
		public string ClassName
		{
			get { return className; }
			set { className = value; }
		}
		public MetaBinding MetaBinding
		{
			get { return metaBinding; }
			set { metaBinding = value; }
		}
		public TemplateControlAvailability? ApiAvailability
		{
			get { return apiAvailability; }
			set { apiAvailability = value; }
		}
		public Dictionary<int, TemplateControlDefaults> Defaults
		{
			get;
			set;
		}
		/// <summary>
		/// Returns a new list on each call, so adding to or removing from it does not change the
		/// control.
		/// </summary>
		public List<TemplateControlDescription> Descriptions
		{
			get { return descriptions.Values.ToList(); }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Falls back to the first entry the dictionary enumerates when the language is missing.
		/// With no descriptions at all, the default KeyValuePair gives null.
		/// </summary>
		public TemplateControlDescription GetDescription(int adminLanguageId)
		{
			if (descriptions.TryGetValue(adminLanguageId, out TemplateControlDescription result))
				return result;
			else
				return descriptions.FirstOrDefault().Value;
		}
		#endregion

		/// <summary>
		/// WriteXml writes neither the TemplateControl element nor its Id and ParentId attributes,
		/// which ReadXml reads from the current element. These three names are internal so the
		/// enclosing element can be written elsewhere in the assembly.
		/// </summary>
		internal const string XmlTemplateControl = "TemplateControl";
		internal const string XmlId = "Id";
		internal const string XmlParentId = "ParentId";
		private const string XmlOrder = "Order";
		private const string XmlControlName = "ControlName";
		private const string XmlIsContainer = "IsContainer";
		private const string XmlControlType = "ControlType";
		private const string XmlClassName = "ClassName";
		private const string XmlMetaBinding = "MetaBinding";
		private const string XmlTemplateControlDefaults = "TemplateControlDefaults";
		private const string XmlDefaults = "Defaults";
		private const string XmlLanguageId = "LanguageId";
		private const string XmlApiAvailability = "ApiAvailability";
		private const string XmlTemplateControlDescription = "TemplateControlDescription";

		/// <summary>
		/// Writes the children in a fixed order. ReadXml matches them by name, so it does not
		/// depend on that order.
		/// </summary>
		void ICmsXmlSerializable.WriteXml(Exporter xmlExporter)
		{
			xmlExporter.WriteElement(XmlOrder, Order.ToString());
			xmlExporter.WriteElement(XmlControlName, ControlName);
			xmlExporter.WriteElement(XmlIsContainer, IsContainer);
			xmlExporter.WriteElement(XmlControlType, ControlType.ToString());
			xmlExporter.WriteElement(XmlClassName, ClassName);
			xmlExporter.WriteElement(XmlMetaBinding, MetaBinding.ToString());
			// A null ApiAvailability writes an empty string. Enum.TryParse in ReadXml rejects it,
			// so the field stays null on import.
			xmlExporter.WriteElement(XmlApiAvailability, ApiAvailability.ToString());
			xmlExporter.WriteStartElement(XmlTemplateControlDefaults);
			// Each default goes in its own Defaults element whose LanguageId attribute ReadXml
			// needs to rebuild it.
			foreach(var item in Defaults.Values)
			{
				xmlExporter.WriteStartElement(XmlDefaults);
				xmlExporter.WriteAttribute(XmlLanguageId, item.LanguageId.ToString());
				((ICmsXmlSerializable)item).WriteXml(xmlExporter);
				xmlExporter.WriteEndElement();
			}
			xmlExporter.WriteEndElement();

			xmlExporter.WriteStartElement(XmlTemplateControlDescription);
			// ReadXml reads these back as LangDescription children carrying an AdminLanguageId
			// attribute.
			foreach (var item in Descriptions)
				((ICmsXmlSerializable)item).WriteXml(xmlExporter);
			xmlExporter.WriteEndElement();
		}

		void ICmsXmlSerializable.ReadXml(Importer xmlImporter)
		{
			//<TemplateControl Id="" ParentId="">
			var eleData = xmlImporter.Read();
			// A missing or non-numeric Id or ParentId leaves the current field value unchanged.
			AttributesCollection attributes = xmlImporter.GetAttributes();
			if (int.TryParse(attributes[XmlId], out int idResult))
				this.tempControlId = idResult;

			if (int.TryParse(attributes[XmlParentId], out int parentResult))
				this.parentControlId = parentResult;

			// The loop runs while Read reports an element, and Value holds its name. Each name is
			// tested separately, and unknown elements are passed over by the next Read.
			while (eleData.Key)
			{
				if (eleData.Value == XmlOrder)
				{
					// An unparseable value keeps the field as it was. For example, "abc" leaves
					// order at 0 on a new control.
					if (int.TryParse(xmlImporter.ReadElementContentAsString(), out int orderResult))
						order = orderResult;
				}
				if (eleData.Value == XmlControlName) //<ControlName>toll</ControlName>
					controlName = xmlImporter.ReadElementContentAsString();
				if (eleData.Value == XmlIsContainer) //<IsContainer>False</IsContainer>
				{
					if (bool.TryParse(xmlImporter.ReadElementContentAsString(), out bool isContResult))
						isContainer = isContResult;
				}
				if (eleData.Value == XmlControlType) //<ControlType>PlainText</ControlType>
				{
					if (Enum.TryParse(xmlImporter.ReadElementContentAsString(), out ControlType ctype))
						controlType = ctype;
				}
				if (eleData.Value == XmlClassName) //<ClassName></ClassName>
					className = xmlImporter.ReadElementContentAsString();
				if (eleData.Value == XmlMetaBinding) //<MetaBinding>No</MetaBinding>
				{
					if (Enum.TryParse(xmlImporter.ReadElementContentAsString(), out MetaBinding mb))
						metaBinding = mb;
				}
				if (eleData.Value == XmlApiAvailability) //<ApiAvailability>
				{
					if (Enum.TryParse(xmlImporter.ReadElementContentAsString(), out TemplateControlAvailability a))
						apiAvailability = a;
				}
				if (eleData.Value == XmlTemplateControlDefaults)  //<TemplateControlDefaults>
				{
					// A subtree importer makes the inner loop stop at the end of the defaults
					// block instead of consuming the outer control's elements.
					var importer1 = xmlImporter.GetSubTreeImporter();

					eleData = importer1.Read();

					// Replaces any Defaults already present instead of merging into them.
					Defaults = new Dictionary<int, TemplateControlDefaults>();
					while (eleData.Key)
					{
						if (eleData.Value == XmlDefaults) //<Defaults>
						{
							var importer2 = importer1.GetSubTreeImporter();
							// Unlike the scalar fields, a missing or non-numeric LanguageId throws
							// here.
							int langId = int.Parse(importer1.GetAttributes()[XmlLanguageId]);
							// Uses the tempControlId already taken from the Id attribute and links
							// the new default to this control.
							TemplateControlDefaults newDef = new TemplateControlDefaults(tempControlId, langId, this);
							((ICmsXmlSerializable)newDef).ReadXml(importer2);
							// Adding a second Defaults element for the same language throws.
							Defaults.Add(newDef.LanguageId, newDef);
						}
						eleData = importer1.Read();
					}
				}
				if (eleData.Value == XmlTemplateControlDescription) //<TemplateControlDescription>
				{
					var importer1 = xmlImporter.GetSubTreeImporter();

					eleData = importer1.Read();

					// Replaces the descriptions supplied by a constructor.
					descriptions = new Dictionary<int, TemplateControlDescription>();
					while (eleData.Key)
					{
						if (eleData.Value == "LangDescription") //<LangDescription>
						{
							var importer2 = importer1.GetSubTreeImporter();
							int langId = int.Parse(importer1.GetAttributes()["AdminLanguageId"]); //<LangDescription AdminLanguageId=""
							// Starts from an empty name and description, which the description's
							// own ReadXml then fills from the subtree.
							TemplateControlDescription newDes = new TemplateControlDescription(langId, string.Empty, string.Empty);
							((ICmsXmlSerializable)newDes).ReadXml(importer2);
							descriptions.Add(newDes.AdminLanguageId, newDes);
						}
						eleData = importer1.Read();
					}
				}
				// Advances the outer importer after any nested block has been read through its own
				// subtree importer.
				eleData = xmlImporter.Read();
			}//while (eleData.Key)
		}
	}
}
