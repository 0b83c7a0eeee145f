/*
 * Describes one document template: its id, a name and description edited through change-notifying
 * setters, and its list of entries. Entries built from stored data register their ids in
 * DBEntries, which can be reset from the current Entries list. Access rights come from the
 * template's own ACL entry. The manager's template-wide default is used when the template has no
 * id or no entry of its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obrovio.Common;
using Obrovio.Common.Security;
using Obrovio.Common.Security.ACLs;

namespace Obrovio.CMS.PDF
{
public class TemplateDefinition : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private const String XmlTemplateId = "DocumentTemplateId";
		private const String XmlName = "Name";
		private const String XmlDescription = "Description";

		private Boolean isModified;
		private Int32? definitionId;
		private String name;
		private String description;

		/// <summary>
		/// Used for definitions read from storage; such a definition starts unmodified, with empty
		/// Entries and DBEntries.
		/// </summary>
		internal TemplateDefinition(Int32 definitionId, String name, String description)
		{
			this.definitionId = definitionId;
			this.name = name;
			this.description = description;

			isModified = false;
			Entries = new List<TemplateEntry>();

			DBEntries = new List<Int32>();
		}

		public TemplateDefinition()
		{
			definitionId = null;
			isModified = false;

			Entries = new List<TemplateEntry>();

			DBEntries = new List<Int32>();
		}

		/// <summary>
		/// This is a unique for a system Object Template id. It is used for identification.
		/// </summary>
		public Int32? DefinitionId
		{
			get { return definitionId; }
			internal set { definitionId = value; }
		}

		/// <summary>
		/// This is a User Friendly Name for an Document Template Name (just to display to the editors in admin)
		/// </summary>
		public virtual String Name
		{
			get { return name; }
			set
			{
				// Null or empty values are ignored, so a name cannot be cleared here. Events fire
				// and isModified is set only for a real change, and the value passes through
				// StringEx.Left with a limit of 128.
				if (name != value)
				{
					if (!String.IsNullOrEmpty(value))
					{
						OnPropertyChanging(XmlName);
						name = StringEx.Left(value, 128);
						isModified = true;
						OnPropertyChanged(XmlName);
					}
				}
			}
		}

		/// <summary>
		/// User Friendly name of the Document Template. It will be displayed to the editors inside the admin Document page.
		/// </summary>
		public virtual String Description
		{
			get { return description; }
			set
			{
				// Follows the same rules as Name, with a limit of 500.
				if (description != value)
				{
					if (!String.IsNullOrEmpty(value))
					{
						OnPropertyChanging(XmlDescription);
						description = StringEx.Left(value, 500);
						isModified = true;
						OnPropertyChanged(XmlDescription);
					}
				}
			}
		}

		public List<TemplateEntry> Entries { get; private set; }

		/// <summary>
		/// Copies only the name and description, not the id or entries, and clears isModified
		/// without raising change events; the manager uses it to refresh a cached instance after a
		/// save.
		/// </summary>
		internal void UpdateSelf(TemplateDefinition newInstance)
		{
			name = newInstance.name;
			description = newInstance.description;
			isModified = false;
		}

		public event PropertyChangingEventHandler PropertyChanging;

		protected virtual void OnPropertyChanging(String propertyName)
		{
			PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(String propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		internal void RegisterEntry(TemplateEntry templateEntry)
		{
			if (DBEntries == null) DBEntries = new List<Int32>();
			// Entries without an id are skipped, so only stored entries are recorded.
			if (templateEntry.EntryId != null) DBEntries.Add(templateEntry.EntryId.Value);
		}

		internal void ResetEntriesRegistration()
		{
			// Unsaved entries are recorded as 0; for example, entries with ids 4, null and 9 give
			// [4, 0, 9].
			DBEntries = Entries.Select(e => e.EntryId == null ? 0 : e.EntryId.Value).ToList();
		}

		internal List<Int32> DBEntries { get; private set; }

		public ACLEntry GetACLEntry()
		{
			MembershipUser _memberUser = ApplicationContext.Current.MembershipProvider.GetUser();
			return GetACLEntry(_memberUser);
		}

		public ACLEntry GetACLEntry(MembershipUser mu)
		{
			// A null DefinitionId skips the per-template lookup, and a null user is checked with
			// the single role id 0.
			if (DefinitionId != null && ApplicationContext.Current.ACLManager.GetACLEntry((byte)Security.CmsObjectType.DocumentTemplate, DefinitionId.Value,
													(Byte)ApplicationContext.Current.MembershipProvider.ApplicationID,
													(mu == null) ? new [] { 0 } : mu.RoleIDs, out ACLEntry aclEntry))
				return aclEntry;
			else
				return Singleton<DocumentsTemplateManager>.Instance.GetDefaultACLEntry(mu);
		}
	}
}
