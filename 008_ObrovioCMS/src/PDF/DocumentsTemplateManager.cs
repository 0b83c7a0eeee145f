/*
 * Caches all document template definitions in memory and keeps them in step with the database. The
 * constructor loads the list once and then registers with the background dispatcher, whose RunTask
 * call reloads it at the AppSettings.CacheServicesTime interval. Load swaps in a freshly read list
 * and keeps the old one if reading fails. Save and Delete check the caller's ACL entry, write
 * through the data layer, and log an audit entry for success, failure or missing permission. They
 * then patch the cached list, so lookups see the change before the next reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrovio.Common;
using Obrovio.Common.DAL;
using Obrovio.Common.Security;
using Obrovio.Common.Security.Auditing;
using Obrovio.Common.Security.ACLs;
using Obrovio.CMS.DAL;
using static Obrovio.CMS.Settings.Configuration;

namespace Obrovio.CMS.PDF
{
    public class DocumentsTemplateManager : Singleton<DocumentsTemplateManager>, IAuditable, IDispatcherClient
    {
		/// <summary>
		/// Action names written to the audit log: "New" for a template without a cached id, "Save"
		/// for one already cached, "Delete" for removal; the message constants below are the texts
		/// paired with them.
		/// </summary>
		private const string AUDIT_DocTplNew = "New";
		private const string AUDIT_DocTplEdit = "Save";
		private const string AUDIT_DocTplDelete = "Delete";
		private const string AUDIT_DocTplSaved = "Document template definition has been saved successfully.";
		private const string AUDIT_DocTplFailed = "FAILED to save document template definition.";
		private const string AUDIT_DocTplDeleted = "Document template definition has been deleted successfully.";
		private const string AUDIT_DocTplDeleteFailed = "FAILED to delete document template definition.";
		private const string AUDIT_DocTplPermissionsSave = "You do not have permissions to save this document template.";
		private const string AUDIT_DocTplPermissionsNew = "You do not have permissions to create new document template.";
		private const string AUDIT_DocTplPermissionsDelete = "You do not have permissions to delete document template.";

		#region props
		
		private TimeSpan CacheTime => AppSettings.CacheServicesTime;
        #endregion

		/// <summary>
		/// Incremented before each database save and decremented in the finally block, so it counts
		/// saves still in progress.
		/// </summary>
		private volatile Int32 savingsCounter;
		/// <summary>
		/// Set while Load reads from the database; a Load that finds it set returns at once instead
		/// of starting a second read.
		/// </summary>
		private volatile Boolean isReading;
		private DateTime lastRead;

		/// <summary>
		/// Does not reload anything itself; it only keeps the background thread alive, so a reload
		/// happens on a later dispatch rather than during this call.
		/// </summary>
		private void CheckLoad()
		{
			ApplicationContext.Current.CmsBackgroundThread.EnsureThreadIsRunning();
		}

		internal void Load()
		{
			if (!isReading)
			{
				Load(null);
			}
		}

		/// <summary>
		/// The full list is read before the lock is taken, so the lock covers only the reference
		/// swap; code already holding the old list keeps using it unchanged.
		/// </summary>
		private void Load(Object state)
        {
            if (isReading == true)
			{
				return;
			}
            isReading = true;
            try
            {
                try
                {
					List<TemplateDefinition> definitions = UniformDatabaseAccess<CmsDAL>.Instance.TemplateDefinition_GetAll();
					lock (this)
					{
						docTemplateDefinitions = definitions;
					}
                }
                catch (Exception ex)
                {
                    // A failed read is logged and the previous list stays cached, so callers see
                    // stale data rather than an empty list.
                    ApplicationContext.Current.AuditManager.LogException(ex, this);
                }
            }
			finally
			{
                // Reset in finally so an exception cannot leave isReading set and block every
                // later reload.
                isReading = false;
                lastRead = DateTime.Now;
            }
            return;
        }

		private List<TemplateDefinition> docTemplateDefinitions;

		public DocumentsTemplateManager()
		{
			savingsCounter = 0;
			// Starting with an empty list means lookups return null rather than throwing if the
			// first Load fails.
			docTemplateDefinitions = new List<TemplateDefinition>();

			isReading = false;
			Load();

			lastRead = DateTime.Now;
			ApplicationContext.Current.CmsBackgroundThread.RegisterForDispatch(this);
		}

		public ACLEntry GetDefaultACLEntry()
		{
			MembershipUser us = ApplicationContext.Current.MembershipProvider.GetUser();
			return GetDefaultACLEntry(us);
		}

		/// <summary>
		/// Uses the ACL entry for the document template object type with object id 0; a null user
		/// is matched with the single role id 0, and ACLEntry.Default is returned when no entry
		/// exists.
		/// </summary>
		public ACLEntry GetDefaultACLEntry(MembershipUser mu)
		{
			return ApplicationContext.Current.ACLManager.GetACLEntry((byte)Security.CmsObjectType.DocumentTemplate, 0,
													(Byte)ApplicationContext.Current.MembershipProvider.ApplicationID,
													(mu is null) ? new[] { 0 } : mu.RoleIDs,out ACLEntry aclEntry)
													? aclEntry
													: ACLEntry.Default;
		}

		public TemplateDefinition GetTemplateDefinition(Int32 id)
		{
			CheckLoad();
			return docTemplateDefinitions.FirstOrDefault(td => td.DefinitionId == id);
		}
		public TemplateDefinition GetTemplateDefinition(String name)
		{
			CheckLoad();
			// The name match ignores case, so "Invoice" and "INVOICE" find the same template; if
			// names repeat, the first in list order wins.
			return docTemplateDefinitions.FirstOrDefault(td => String.Compare(td.Name, name, true) == 0);
		}

		internal List<KeyValuePair<Int32, String>> GetTemplateDefinitionsForCombo()
		{
			lock (docTemplateDefinitions)
			{
				// A (0, "---") placeholder comes first, followed by every template sorted by name;
				// a template with a null id gets key 0, the same key as the placeholder.
				return (new[] { new KeyValuePair<Int32, String>(0, "---") })
					.Union(from tpl in docTemplateDefinitions.OrderBy(tpl => tpl.Name)
						   select new KeyValuePair<int,string>(tpl.DefinitionId.GetValueOrDefault(0), tpl.Name)).ToList();
			}
		}

		/// <summary>
		/// Returns a new list, so callers can add or remove items without touching the cache,
		/// though the items are the cached objects themselves.
		/// </summary>
		public List<TemplateDefinition> TemplateDefinitions => docTemplateDefinitions.ToList();

		public Status Save(TemplateDefinition tplDefinition)
		{
			MembershipUser _memberUser = ApplicationContext.Current.MembershipProvider.GetUser();
			return Save(_memberUser, tplDefinition);
		}

		private Status Save(MembershipUser userContext, TemplateDefinition tplDefinition)
		{
			AuditEntry auditEntry = null;
			AuditEntry auditErrEntry = null;
			Boolean isInsert;
			Status result;

			Int32? defId = default;

			// An id counts as existing only if the cache holds it; a null or 0 id, or an id the
			// cache does not know, takes the create path. For example, DefinitionId 42 missing
			// from the cache needs CanCreateSubObjectes rather than CanWrite.
			if (tplDefinition.DefinitionId != null && tplDefinition.DefinitionId != 0)
				defId = docTemplateDefinitions.Any(t => t.DefinitionId == tplDefinition.DefinitionId)
						? tplDefinition.DefinitionId
						: default;
			else
				defId = default;

			if (defId != null && tplDefinition.GetACLEntry(userContext).CanWrite || defId is null &&
				tplDefinition.GetACLEntry(userContext).CanCreateSubObjectes)
			{
				try
				{
					savingsCounter++;
					var retVal = UniformDatabaseAccess<CmsDAL>.Instance.TemplateDefinition_Save(tplDefinition);
					// isInsert ends up meaning the save succeeded. For an existing template, the
					// returned id must match: defId 7 with retVal 7 gives true, and retVal null
					// gives false. For a new template, any returned id counts and is written back,
					// so retVal 12 makes the id 12.
					if (defId != null && retVal is {})
						isInsert = defId.Value == retVal.Value;
					else
					{
						isInsert = retVal is {};
						if (isInsert)
							tplDefinition.DefinitionId = retVal.Value;
					}

					if (isInsert)
					{
						auditEntry = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
						(defId is { } ? AUDIT_DocTplEdit : AUDIT_DocTplNew), AUDIT_DocTplSaved,
						AuditType.Info, tplDefinition.DefinitionId, tplDefinition.Name);
					}
					else
						auditEntry = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
						(defId is { } ? AUDIT_DocTplEdit : AUDIT_DocTplNew), AUDIT_DocTplFailed,
						AuditType.Error, tplDefinition.DefinitionId, tplDefinition.Name);

					if (auditEntry is { })
						ApplicationContext.Current.AuditManager.LogEntry(auditEntry);

					lock (docTemplateDefinitions)
					{
						// A new template is added to the cache as is; an existing one has its name
						// and description copied into the cached instance, so references already
						// handed out see the change.
						TemplateDefinition tpl = defId is { } ? docTemplateDefinitions.FirstOrDefault(t => t.DefinitionId == defId) : null;
						if (isInsert && tpl is null)
							docTemplateDefinitions.Add(tplDefinition);
						else if (isInsert)
						{
							tpl.UpdateSelf(tplDefinition);
						}
					}

					// Only the success path returns here; after an exception, control falls
					// through to the shared logging and the false result at the end.
					result = new Status(isInsert, retVal, auditEntry);
					return result;
				}
				catch (Exception exc)
				{
					auditErrEntry = ApplicationContext.Current.AuditManager.LogException(exc, this, tplDefinition.DefinitionId);
					auditEntry = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
						(defId is { } ? AUDIT_DocTplEdit : AUDIT_DocTplNew), AUDIT_DocTplFailed, AuditType.Error, tplDefinition.DefinitionId,
						tplDefinition.Name);
				}
				finally
				{
					savingsCounter--;
				}
			}
			else
				auditEntry = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
					(defId is {} ? AUDIT_DocTplEdit : AUDIT_DocTplNew),
					defId is { }
						? AUDIT_DocTplPermissionsSave
						: AUDIT_DocTplPermissionsNew,
					AuditType.Error, defId, String.Empty);

			if (auditEntry is { })
				ApplicationContext.Current.AuditManager.LogEntry(auditEntry);

			result = new Status(false, auditEntry, auditErrEntry);
			return result;
		}

		public Status Delete(Int32 definitionId)
		{
			// An id missing from the cache gives null, and the private overload then returns
			// Status(false, null, null) without writing any audit entry.
			return Delete(GetTemplateDefinition(definitionId));
		}

		public Status Delete(TemplateDefinition tplDefinition)
		{
			MembershipUser _memberUser = ApplicationContext.Current.MembershipProvider.GetUser();
			return Delete(_memberUser, tplDefinition);
		}

		private Status Delete(MembershipUser userContext, TemplateDefinition tplDefinition)
		{
			AuditEntry auditEntry = null;
			AuditEntry auditErrEntry = null;
			Boolean success;

			// Only templates with a positive id can be deleted; anything else goes straight to the
			// failure result.
			if (tplDefinition != null && tplDefinition.DefinitionId != null && tplDefinition.DefinitionId.Value > 0)
			{
				if (tplDefinition.GetACLEntry(userContext).CanDelete)
				{
					try
					{
						int _ipAddress = ApplicationContext.Current.CurrentUser.ClientIpv4;

						success = false;
						if (UniformDatabaseAccess<CmsDAL>.Instance.TemplateDefinition_Delete(tplDefinition.DefinitionId.Value, userContext.UserId, userContext.UserName, _ipAddress, false, null))
						{
							// Removal uses the instance that was passed in, and TemplateDefinition
							// keeps reference equality, so a separate copy with the same id stays
							// cached until the next reload.
							if (docTemplateDefinitions.Contains(tplDefinition))
								docTemplateDefinitions.Remove(tplDefinition);

							auditEntry = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
								AUDIT_DocTplDelete, AUDIT_DocTplDeleted, AuditType.Info, tplDefinition.DefinitionId, tplDefinition.Name);
							success = true;
						}
						else
						{
							auditEntry = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
								AUDIT_DocTplDelete, AUDIT_DocTplDeleteFailed, AuditType.Error,
								tplDefinition.DefinitionId, tplDefinition.Name);
							success = false;
						}

						ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
						return new Status(success, auditEntry);
					}
					catch (Exception exc)
					{
						auditErrEntry = ApplicationContext.Current.AuditManager.LogException(exc, this, tplDefinition.DefinitionId);
						auditEntry = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
													AUDIT_DocTplDelete, AUDIT_DocTplDeleteFailed, AuditType.Error,
													tplDefinition.DefinitionId, tplDefinition.Name);
					}
				}
				else
				{
					auditEntry = ApplicationContext.Current.AuditManager.Create(this, userContext.UserId,
						AUDIT_DocTplDelete,
						AUDIT_DocTplPermissionsDelete, AuditType.Error, tplDefinition.DefinitionId, tplDefinition.Name);
				}
			}

			if (auditEntry is null == false)
				ApplicationContext.Current.AuditManager.LogEntry(auditEntry);
			return new Status(false, auditEntry, auditErrEntry);
		}

		public void Restore(Int32 definitionId)
		{
			UniformDatabaseAccess<CmsDAL>.Instance.TemplateDefinition_Restore(definitionId);
			// If a reload is already running, Load returns without reading, so the restored
			// template may not appear until a later reload.
			Load();
		}

		#region IAuditable Members

		public String AuditSourceName => "DocumentsManager";

		public String ItemID_Name => "DefinitionId";

		public String ItemName_Description => "DefinitionName";

		#endregion

		#region IDispatcherClient Members

		void IDispatcherClient.RunTask()
		{
			Load();
		}

		/// <summary>
		/// The dispatcher calls RunTask at this interval, so changes made outside this manager can
		/// lag by up to one CacheServicesTime period.
		/// </summary>
		TimeSpan IDispatcherClient.DispatchInterval => CacheTime;

		#endregion
	}
}
