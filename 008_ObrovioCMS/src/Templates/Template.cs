/*
 * Models a page template: its files, front-end and back-end settings, per-language descriptions,
 * controls keyed by name and ordered availability rules. It also moves these to and from the CMS
 * XML format. Descriptions live in a dictionary keyed by admin language id, so GetDescription can
 * look up one language and fall back to another. IsAvailable walks the enabled rules in
 * TemplateAvailabilityList and asks PagesManager for the page's languages and folder ancestry,
 * falling back to AvailableByDefault. WriteXml and ReadXml share the Xml name constants, and
 * ReadXml overwrites fields in place on an existing instance.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Obrovio.Common;
using Obrovio.Common.Security;
using Obrovio.CMS.Enums;
using Obrovio.CMS.Http;
using Obrovio.CMS.Pages;
using Obrovio.CMS.Xml;

namespace Obrovio.CMS.Templates
{
	public class Template : ICmsXmlSerializable
	{
		#region Internal members

		private int? templateId;
		/// <summary>
		/// Matches any character that is not an ASCII letter, digit or comma (the commas inside the
		/// class are literal), so InternalName keeps only those characters.
		/// </summary>
		private Regex symbolRegex = new Regex("[^a-z,A-Z,0-9]");
		#endregion

		#region Constructors

		/// <summary>
		/// Builds a template that already has an id and stored timestamps. Descriptions are keyed
		/// by AdminLanguageId, so two descriptions with the same language make ToDictionary throw
		/// ArgumentException. AvailabilityRules is created last so that the list is bound to this
		/// instance.
		/// </summary>
		internal Template(int templateId, string name, byte[] image, bool dynamicUrls,
		BackendControlType backendControlType, DateTime dateCreated, DateTime dateModified,
		FrontendType frontendType, string masterPage, string pageAspx, string page, string editAscx,
		string editControl, bool availableByDefault, bool blockUserEdit,
		TemplateControlAvailability? controlsApiAvailability,
		IEnumerable<TemplateDescription> descriptions)
		{
			//Assigning the primary field
			this.templateId = templateId;

			this.name = name;
			this.image = image;
			this.dynamicUrls = dynamicUrls;
			this.backendControlType = backendControlType;
			this.dateCreated = dateCreated;
			this.dateModified = dateModified;
			this.frontendType = frontendType;
			this.masterPage = masterPage;
			this.pageAspx = pageAspx;
			this.page = page;
			this.editAscx = editAscx;
			this.editControl = editControl;
			this.descriptions = descriptions.ToDictionary(key => key.AdminLanguageId);
			this.availableByDefault = availableByDefault;
			this.blockUserEdit = blockUserEdit;
			this.controlsApiAvailability = controlsApiAvailability;
			AvailabilityRules = new TemplateAvailabilityList(this);
		}

		/// <summary>
		/// Builds a template with no id yet; both timestamps take the local current time.
		/// </summary>
		internal Template(string name, byte[] image, bool dynamicUrls, BackendControlType backendControlType,
			FrontendType frontendType, string masterPage, string pageAspx, string page,
			string editAscx, string editControl, bool availableByDefault, bool blockUserEdit,
			TemplateControlAvailability? controlsApiAvailability, IEnumerable<TemplateDescription> descriptions)
		{
			//Assigning the primary field
			templateId = null;

			this.name = name;
			this.image = image;
			this.dynamicUrls = dynamicUrls;
			this.backendControlType = backendControlType;
			dateCreated = DateTime.Now;
			dateModified = DateTime.Now;
			this.frontendType = frontendType;
			this.masterPage = masterPage;
			this.pageAspx = pageAspx;
			this.page = page;
			this.editAscx = editAscx;
			this.editControl = editControl;
			this.descriptions = descriptions.ToDictionary(key => key.AdminLanguageId);
			this.availableByDefault = availableByDefault;
			this.blockUserEdit = blockUserEdit;
			this.controlsApiAvailability = controlsApiAvailability;
			AvailabilityRules = new TemplateAvailabilityList(this);
		}

		public Template(string name)
		{
			//Assigning the primary field
			templateId = null;

			this.name = name;
			backendControlType = BackendControlType.Auto;
			dateCreated = DateTime.Now;
			dateModified = DateTime.Now;
			frontendType = FrontendType.ExternalFile;
			availableByDefault = true;
			// Seeds one description per admin language, using the template name as its text and an
			// empty second value.
			descriptions = Singleton<AdminLanguages>.Instance.Languages
				.Select(al => new TemplateDescription(al.LanguageId, name, string.Empty)).ToDictionary(key => key.AdminLanguageId);
			Controls = new Dictionary<string, TemplateControl>();
			availableByDefault = true;
			blockUserEdit = false;
			controlsApiAvailability = null;
			AvailabilityRules = new TemplateAvailabilityList(this);
		}
		#endregion

		#region Public properties

		private Dictionary<string, TemplateControl> controls;
		public Dictionary<string, TemplateControl> Controls
		{
			get { return controls; }
			set { controls = value; }
		}

		public TemplateAvailabilityList AvailabilityRules { get; internal set; }

		public int? TemplateId
		{
			get { return templateId; }
			internal set { templateId = value.Value; }
		}

		private string name;
		private bool isNameChanged;
		public string Name
		{
			get { return name; }
			// Setting the name marks InternalName for recomputation on its next read.
			set { name = value; isNameChanged = true; }
		}

		string internalName = string.Empty;
		public string InternalName
		{
			// The value is derived once and cached, and is rebuilt only after Name is set or while
			// the cached value is empty. An empty name, or one for which IsNummeric holds, gives
			// "tpl" plus the id: "tpl7" for id 7, or "tpl0" before an id exists. Otherwise accents
			// are removed and the regex strips the rest, so "My Page-2" becomes "MyPage2".
			get
			{
				if (isNameChanged || string.IsNullOrEmpty(internalName))
				{
					isNameChanged = false;
					if (string.IsNullOrEmpty(name) || name.IsNummeric())
					{
						internalName = "tpl" + TemplateId.GetValueOrDefault(0).ToString();
					}
					else
					{
						internalName = Obrovio.Common.Globalization.Tools.RemoveAccents(name);
						internalName = symbolRegex.Replace(internalName, string.Empty);
					}
				}
				return internalName;
			}
		}

		private byte[] image;
		public byte[] Image
		{
			get { return image; }
			set { image = value; }
		}

		private bool dynamicUrls;
		public bool DynamicURLs
		{
			get { return dynamicUrls; }
			set { dynamicUrls = value; }
		}

		private BackendControlType backendControlType;
		public BackendControlType BackendControlType
		{
			get { return backendControlType; }
			set { backendControlType = value; }
		}

		private FrontendType frontendType;
		public FrontendType FrontendType
		{
			get { return frontendType; }
			set { frontendType = value; }
		}

		private string masterPage;
		public string MasterPage
		{
			get { return masterPage; }
			set { masterPage = value; }
		}

		private string pageAspx;
		public string PageAspx
		{
			get { return pageAspx; }
			set { pageAspx = value; }
		}

		private string page;
		public string Page
		{
			get { return page; }
			set { page = value; }
		}

		private string editAscx;
		public string EditAscx
		{
			get { return editAscx; }
			set { editAscx = value; }
		}

		private string editControl;
		public string EditControl
		{
			get { return editControl; }
			set { editControl = value; }
		}

		private bool availableByDefault;
		public bool AvailableByDefault
		{
			get { return availableByDefault; }
			set { availableByDefault = value; }
		}

		private bool blockUserEdit;
		public bool BlockUserEdit
		{
			get { return blockUserEdit; }
			set { blockUserEdit = value; }
		}

		private TemplateControlAvailability? controlsApiAvailability;
		public TemplateControlAvailability? ControlsApiAvailability
		{
			get { return controlsApiAvailability; }
			set { controlsApiAvailability = value; }
		}

		private DateTime dateCreated;
		public DateTime DateCreated
		{
			get { return dateCreated; }
		}

		private DateTime dateModified;
		public DateTime DateModified
		{
			get { return dateModified; }
		}

		private Dictionary<int, TemplateDescription> descriptions;
		/// <summary>
		/// Each read returns a new list, so changing that list leaves the template unchanged.
		/// Assigning replaces the whole dictionary and throws on duplicate language ids.
		/// </summary>
		public List<TemplateDescription> Descriptions
		{
			get { return descriptions.Values.ToList(); }
			set { this.descriptions = value.ToDictionary(kvp => kvp.AdminLanguageId); }
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Returns the description for the given admin language, or else the first entry the
		/// dictionary enumerates. With no descriptions at all the result is null.
		/// </summary>
		public TemplateDescription GetDescription(int adminLanguageId)
		{
			var description = descriptions.FirstOrDefault(d => d.Key == adminLanguageId);
			return (description.Value != null) ? description.Value : descriptions.FirstOrDefault().Value;
		}
		#endregion


		#region Internal classes
		internal object TemplateControlsHierarchicalProvider { get; set; }
		/// <summary>
		/// Clears the cached provider object held by this template.
		/// </summary>
		internal void OnManagerEvent()
		{
			TemplateControlsHierarchicalProvider = null;
		}

		/// <summary>
		/// Decides whether the template may be used at a tree item. A null id skips the rules
		/// entirely and returns AvailableByDefault.
		/// </summary>
		public bool IsAvailable(int? treeItemId, MembershipUser user)
		{
			if (treeItemId != null)
			{
				TreeItem treeItem = Singleton<PagesManager>.Instance.GetPathItem(treeItemId.Value);
				Language[] treeItemlanguages = treeItem.GetUsedLanguages(false);
				// Only enabled rules take part, tried in ascending Index. The query is lazy and
				// runs again in the Count below.
				var rules = AvailabilityRules.Where(ar => ar.Enabled).OrderBy(ar => ar.Index);
				bool result, l;
				foreach (var rule in rules)
				{
					l = true;
					// A rule with no languages applies to every page; otherwise the page must use
					// at least one of the rule's languages.
					if (rule.Languages.Count > 0)
						l = rule.Languages.Any(lng => treeItemlanguages.Contains(lng));
					if (l || rule.Languages.Count == 0)
					{
						// A folder entry matches the item itself. An entry with IncludeSubFolders
						// also matches any descendant, so a rule on folder 10 covers page 12 under
						// folder 10.
						result = rule.FolderAvailability.Any(fa => fa.TreeItemId == treeItemId.Value);
						if (!result)
							result = rule.FolderAvailability.Where(fa => fa.IncludeSubFolders)
								.Any(
									fa =>
									{
										var item = Singleton<PagesManager>.Instance.GetPathItem(fa.TreeItemId);
										if (item != null) return item.IsParentOf(treeItemId.Value); else return false;
									});

						// The first matching rule makes the template available, whatever
						// AvailableByDefault holds.
						if (!AvailableByDefault && result)
							return true;
						if (AvailableByDefault && result)
							return true;
					}
				}
				// Once any enabled rule exists, an unmatched item is refused even when
				// AvailableByDefault is true. With no enabled rules, the default decides.
				if (rules.Count(r => r.Enabled) > 0)
					return false;
			}
			return AvailableByDefault;
		}
		#endregion

		#region Public cache properties

		public bool BrowserCache { get; set; }

		#endregion Public cache properties

		/// <summary>
		/// Writes the scalar settings as attributes first, then Page, EditControl and Image, then
		/// the Descriptions, Controls and AvailabilityRules groups. A null ControlsApiAvailability
		/// is written as an empty string, which ReadXml turns back into null.
		/// </summary>
		void ICmsXmlSerializable.WriteXml(Exporter exporter)
		{
			exporter.WriteAttribute(XmlDateCreated, DateCreated);
			exporter.WriteAttribute(XmlDateModified, DateModified);
			exporter.WriteAttribute(XmlName, Name);
			exporter.WriteAttribute(XmlDynamicURLs, DynamicURLs);
			exporter.WriteAttribute(XmlAvailableByDefault, AvailableByDefault);
			exporter.WriteAttribute(XmlBackendControlType, BackendControlType.ToString());
			exporter.WriteAttribute(XmlFrontendType, FrontendType.ToString());
			exporter.WriteAttribute(XmlMasterPage, MasterPage);
			exporter.WriteAttribute(XmlPageAspx, PageAspx);
			exporter.WriteAttribute(XmlEditAscx, EditAscx);
			exporter.WriteAttribute(XmlBlockUserEdit, BlockUserEdit);
			exporter.WriteAttribute(XmlControlsApiAvailability, ControlsApiAvailability.ToString());

			// Page is omitted when empty, so ReadXml then keeps whatever page value the instance
			// already had.
			if (!string.IsNullOrEmpty(Page))
				exporter.WriteCData(XmlPage, Page);
			exporter.WriteCData(XmlEditControl, EditControl);
			exporter.WriteElement(XmlImage, Image);

			exporter.WriteStartElement(XmlDescriptions);
			foreach (TemplateDescription desc in Descriptions)
				((ICmsXmlSerializable)desc).WriteXml(exporter);

			exporter.WriteFullEndElement();

			exporter.WriteStartElement(XmlControls);
			foreach (TemplateControl tc in Controls.Values)
			{
				// Each control is wrapped in its own element carrying Id and an optional ParentId,
				// which ReadXml reads back from this wrapper.
				exporter.WriteStartElement("TemplateControl");
				if (tc.ControlId != null)
					exporter.WriteAttribute("Id", tc.ControlId.Value);
				if (tc.ParentControlId != null)
					exporter.WriteAttribute("ParentId", tc.ParentControlId.Value);
				((ICmsXmlSerializable)tc).WriteXml(exporter);
				exporter.WriteEndElement();
			}


			exporter.WriteFullEndElement();

			exporter.WriteStartElement("AvailabilityRules");
			foreach (TemplateAvailability tci in AvailabilityRules)
			{
				// The rule id, Enabled and Index are written as attributes of each Rule element.
				exporter.WriteStartElement("Rule");
				if (tci.TemplateAvailabilityId != null)
					exporter.WriteAttribute("Id", tci.TemplateAvailabilityId.Value);
				exporter.WriteAttribute("Enabled", tci.Enabled);
				exporter.WriteAttribute("Index", tci.Index);
				((object)tci as ICmsXmlSerializable).WriteXml(exporter);
				exporter.WriteEndElement();
			}
			exporter.WriteFullEndElement();
		}

		const string XmlDateCreated = "DateCreated";
		const string XmlDateModified = "DateModified";
		const string XmlName = "Name";
		const string XmlDynamicURLs = "DynamicURLs";

		const string XmlAvailableByDefault = "AvailableByDefault";
		const string XmlBackendControlType = "BackendControlType";
		const string XmlBlockUserEdit = "BlockUserEdit";

		const string XmlFrontendType = "FrontendType";
		const string XmlMasterPage = "MasterPage";
		const string XmlPageAspx = "PageAspx";
		const string XmlEditAscx = "EditAscx";
		const string XmlPage = "Page";
		const string XmlEditControl = "EditControl";
		const string XmlImage = "Image";
		const string XmlDescriptions = "Descriptions";
		const string XmlControls = "Controls";

		const string XmlControlsApiAvailability = "ControlsApiAvailability";

		/// <summary>
		/// Walks the importer's node stream and fills fields in place. Scalar settings come from
		/// the attributes of the TemplateItem node, and Page and EditControl come from element
		/// content. Descriptions and controls are read through sub-tree importers.
		/// </summary>
		void ICmsXmlSerializable.ReadXml(Importer importer)
		{
			KeyValuePair<bool, string> node = importer.Read();
			while (node.Key)
			{
				if (node.Value == "TemplateItem")
				{
					AttributesCollection at = importer.GetAttributes();
					// bool.Parse and Enum.Parse throw on malformed values. BlockUserEdit, by
					// contrast, is true only when its attribute equals bool.TrueString ("True").
					dynamicUrls = bool.Parse(at[XmlDynamicURLs]);
					availableByDefault = bool.Parse(at[XmlAvailableByDefault]);
					backendControlType = (BackendControlType)Enum.Parse(typeof(BackendControlType), at[XmlBackendControlType]);
					frontendType = (FrontendType)Enum.Parse(typeof(FrontendType), at[XmlFrontendType]);
					masterPage = at[XmlMasterPage];
					pageAspx = at[XmlPageAspx];
					editAscx = at[XmlEditAscx];
					blockUserEdit = at[XmlBlockUserEdit] == bool.TrueString;
					// Blank or whitespace-only text gives null, matching what WriteXml emits for a
					// null value.
					controlsApiAvailability = !string.IsNullOrWhiteSpace(at[XmlControlsApiAvailability]) ?
						(TemplateControlAvailability?)Enum.Parse(typeof(TemplateControlAvailability), at[XmlControlsApiAvailability])
						: null;
				}
				if (node.Value == XmlPage)
					page = importer.ReadElementContentAsString();
				if (node.Value == XmlEditControl)
					editControl = importer.ReadElementContentAsString();
				if (node.Value == XmlDescriptions)
				{
					// The inner loop reuses node, so once it ends node holds the sub-tree's last
					// result. The later checks in this pass test that result, not the Descriptions
					// node.
					Importer descriptionsImporter = importer.GetSubTreeImporter();
					node = descriptionsImporter.Read();
					while (node.Key)
					{
						if (node.Value == "LangDescription")
						{
							Importer descriptionImporter = descriptionsImporter.GetSubTreeImporter();

							// Starts from language id 1 and empty text. After ReadXml, the entry
							// is stored under whatever AdminLanguageId it holds, replacing any
							// existing description for that language.
							var td = new TemplateDescription(1, string.Empty, string.Empty);
							((ICmsXmlSerializable)td).ReadXml(descriptionImporter);
							descriptions[td.AdminLanguageId] = td;
						}
						node = descriptionsImporter.Read();
					}
				}
				if (node.Value == XmlControls)
				{
					Importer subTreeImporter = importer.GetSubTreeImporter();
					node = subTreeImporter.Read();
					while (node.Key)
					{
						if (node.Value == "TemplateControl")
						{
							Importer ctrlImporter = subTreeImporter.GetSubTreeImporter();
							// Attributes are taken from the outer sub-tree reader, positioned on
							// the TemplateControl element, before the control's own reader moves.
							// Id is required because int.Parse throws without it; ParentId is
							// optional.
							AttributesCollection attr = subTreeImporter.GetAttributes();
							if (ctrlImporter.Read().Key)
							{
								var control = new TemplateControl(this);
								control.tempControlId = int.Parse(attr["Id"]);
								int outPut;
								if (int.TryParse(attr["ParentId"], out outPut))
									control.ParentControlId = outPut;
								// Positive ids are negated so imported controls carry negative
								// ids. Id 15 with ParentId 4 becomes -15 and -4, while zero or
								// negative values stay as they are.
								if (control.tempControlId > 0)
									control.tempControlId = -1 * control.tempControlId;
								if (control.ParentControlId != null && control.ParentControlId > 0)
									control.ParentControlId = -1 * control.ParentControlId;

								((ICmsXmlSerializable)control).ReadXml(ctrlImporter);
								// Controls are keyed by ControlName, so a second control with the
								// same name makes Dictionary.Add throw ArgumentException.
								Controls.Add(control.ControlName, control);
							}
						}
						node = subTreeImporter.Read();
					}

				}

				node = importer.Read();
			}
		}
	}
}
