/*
 * Holds the control values of one content item built on a template, keyed by string, along with
 * its data-source key and the meta fields it inherits from PathAndMetaInfo.
 * GetLoadedControlValuesForApi keeps only values whose control is available to the API. It checks
 * the control's ApiAvailability, then its parent controls, then the template-wide setting. ACL
 * checks use the current user's roles. WriteXml writes each value inside a Control element named
 * by its key.
 */
using System.Collections.Generic;
using System.Linq;
using Obrovio.CMS.Pages;
using Obrovio.CMS.Xml;
using Obrovio.Common;
using Obrovio.Common.Security;
using Obrovio.Common.Security.ACLs;

namespace Obrovio.CMS.Templates
{
	public class TemplateDataItem : PathAndMetaInfo, ICmsXmlSerializable
	{
		TemplateDataSourceKey dataSource;
		Template templateDefinition;
		Dictionary<string, TemplateControlValue> controlValues;

		public TemplateDataItem(TemplateDataSourceKey dataSource, Template templateDefinition, Dictionary<string, TemplateControlValue> controlValues)
			:this(dataSource, templateDefinition, controlValues, string.Empty, string.Empty, string.Empty, string.Empty)
		{ }

		public TemplateDataItem(TemplateDataSourceKey dataSource, Template templateDefinition, Dictionary<string, TemplateControlValue> controlValues, 
			string description, string meta, string title, string keywords)
		{
			this.dataSource = dataSource;
			this.templateDefinition = templateDefinition;
			this.controlValues = controlValues;
			this.description = description;
			this.meta = meta;
			this.title = title;
			this.keywords = keywords;
		}

		/// <summary>
		/// Returns the live dictionary, so callers see and make changes in place.
		/// </summary>
		internal Dictionary<string,TemplateControlValue> GetLoadedControlValues()
		{
			return controlValues;
		}

		public Dictionary<string, TemplateControlValue> GetLoadedControlValuesForApi(ACLEntry treeItemAclEntry)
		{
			// Indexes every template control by numeric id for the parent walk. A control with a
			// null ControlId throws here.
			var allControlsById = TemplateDefinition.Controls.Values.ToDictionary(c => c.ControlId.Value);

			return controlValues.Values
				.Where(cv => {
							// A value whose ControlId matches no template control gets null, which
							// sends it straight to the template-wide rule.
							TemplateDefinition.Controls.TryGetValue(cv.ControlId, out TemplateControl templateControl);

							return IsAvailableInApi(templateControl, treeItemAclEntry, allControlsById);
					})
				.ToDictionary(c => c.ControlId);
		}


		/// <summary>
		/// Resolves availability from the control, then up through its parents, then from the
		/// template. For example, a control set to UseTemplateAcl with no ACL entry falls to its
		/// parent, and if there is none, to the template setting. A null ApiAvailability matches no
		/// case and falls through the same way.
		/// </summary>
		private bool IsAvailableInApi(TemplateControl templateControl, ACLEntry treeItemAclEntry, Dictionary<int,TemplateControl> allControlsById)
		{
			if (templateControl != null)
			{
				switch (templateControl.ApiAvailability)
				{
					case Enums.TemplateControlAvailability.AlwaysAvailable:
						return true;
					case Enums.TemplateControlAvailability.Unavailable:
						return false;
					case Enums.TemplateControlAvailability.UseTreeItemAcl:
						return (bool)treeItemAclEntry.CanAccess;
					case Enums.TemplateControlAvailability.UseTemplateAcl:
						if (GetACLEntry((byte)Security.CmsObjectType.TemplateControl, templateControl.ControlId.Value, out ACLEntry templateAcl))
							return (bool)templateAcl.CanAccess;
						break;
				}

				// A null ParentControlId fails the comparison, so root controls go to the
				// template-wide rule.
				if (templateControl.ParentControlId > 0)
				{
					allControlsById.TryGetValue(templateControl.ParentControlId.Value, out TemplateControl parentControl);
					if (parentControl != null)
						return IsAvailableInApi(parentControl, treeItemAclEntry, allControlsById);
				}
			}

			return IsAvailableInApi(treeItemAclEntry);
		}

		/// <summary>
		/// Decides by the template's ControlsApiAvailability. A missing template ACL entry or an
		/// unlisted setting gives false.
		/// </summary>
		private bool IsAvailableInApi(ACLEntry treeItemAclEntry)
		{
			switch (TemplateDefinition.ControlsApiAvailability)
			{
				case Enums.TemplateControlAvailability.AlwaysAvailable:
					return true;
				case Enums.TemplateControlAvailability.Unavailable:
					return false;
				case Enums.TemplateControlAvailability.UseTreeItemAcl:
					return (bool)treeItemAclEntry.CanAccess;
				case Enums.TemplateControlAvailability.UseTemplateAcl:
					if (GetACLEntry((byte)Security.CmsObjectType.Template, TemplateDefinition.TemplateId.Value, out ACLEntry templateAcl))
						return (bool)templateAcl.CanAccess;
					break;

			}

			return false;
		}

		private bool GetACLEntry(byte objectType, int objectId, out ACLEntry aclEntry)
		{
			// An anonymous user is looked up with a one-element role array holding 0.
			MembershipUser currentUser = ApplicationContext.Current.MembershipProvider.GetUser();
			int[] roleIds;
			if (currentUser != null)
				roleIds = currentUser.RoleIDs;
			else
				roleIds = new int[1];

			return ApplicationContext.Current.ACLManager.GetACLEntry(objectType, objectId, (byte)ApplicationContext.Current.MembershipProvider.ApplicationID, roleIds, out aclEntry);
		}

		public TemplateDataSourceKey DataSource { get { return dataSource; } }
		public Template TemplateDefinition { get { return templateDefinition; } }

		internal Dictionary<string, TemplateControlValue> ControlValues { get { return controlValues; } }
		public Dictionary<string, TemplateControlValue>.KeyCollection ControlValuesKeys { get { return controlValues.Keys; } }

		/// <summary>
		/// Never returns null. A missing key or a null dictionary yields a new empty value whose
		/// IsEmpty is true.
		/// </summary>
		public ITemplateControlValue GetControlValue(string keyName)
		{
			if (controlValues != null)
			{
				if (controlValues.TryGetValue(keyName, out TemplateControlValue result))
					return result;
			}
			return new TemplateControlValue();
		}

		/// <summary>
		/// Gives an empty string for a missing key, a null entry or a null dictionary.
		/// </summary>
		public string GetControlValueToString(string keyName)
		{
			if (controlValues != null)
			{
				if (controlValues.TryGetValue(keyName, out TemplateControlValue result))
					if (result != null)
						return result.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Writes each key as the Name attribute of a Control element and lets the value write its
		/// own children.
		/// </summary>
		void ICmsXmlSerializable.WriteXml(Exporter xmlExporter)
		{
			foreach (var key in controlValues.Keys)
			{
				xmlExporter.WriteStartElement("Control");
				xmlExporter.WriteAttribute("Name", key);
				((ICmsXmlSerializable)controlValues[key]).WriteXml(xmlExporter);
				xmlExporter.WriteEndElement();
			}
		}
	}
}
