/*
 * Process-wide cache of all global controls, keyed by name, that also holds edits and queued
 * deletions until they are written back to the database. Load runs once from the constructor and
 * then on each dispatcher tick at the configured CacheGlobalVarTime interval. Each time, it first
 * flushes pending changes through Update and then swaps in a freshly read dictionary, so edits are
 * written before the reload replaces them. Readers and writers lock on the instance itself.
 * ReplaceMarkups puts control values into text, and GetControlsForApi filters controls by their
 * availability setting, ACL entries and parent chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obrovio.CMS.DAL;
using Obrovio.CMS.Enums;
using Obrovio.CMS.Templates;
using Obrovio.Common;
using Obrovio.Common.DAL;
using Obrovio.Common.Security;
using Obrovio.Common.Security.ACLs;
using Obrovio.Common.Security.Auditing;

namespace Obrovio.CMS.GlobalControls
{
    public class GlobalControls : Singleton<GlobalControls>, IAuditable, IDispatcherClient
    {
        /// <summary>
        /// Keyed by Name; each Load replaces it with a new dictionary rather than updating it in
        /// place.
        /// </summary>
        private Dictionary<String, GlobalControl> controls;
        /// <summary>
        /// Saved controls already removed from the cache, waiting for Update to delete them from
        /// the database; controls without an Id are never queued.
        /// </summary>
        private List<GlobalControl> controlsToDelete;
        /// <summary>
        /// Set while Load runs so that an overlapping call returns at once instead of waiting on
        /// the lock.
        /// </summary>
        private volatile bool isReading;
        /// <summary>
        /// While true, Load skips both the flush and the reload, leaving the cache as it is.
        /// </summary>
        private volatile bool isLocked;

        /// <summary>
        /// Makes sure the background dispatcher thread that calls Load on schedule is running; no
        /// data is read here.
        /// </summary>
        private void CheckLoad()
        {
            ApplicationContext.Current.CmsBackgroundThread.EnsureThreadIsRunning();
        }
        private void Load(object state)
        {
            if (!isLocked && !isReading)
            {
                this.isReading = true;
                try
                {
                    lock (this)
                    {
                        // Flushes pending saves and deletes first; the reload below would
                        // otherwise discard edits held only in the old dictionary.
                        Update();

                        // ToDictionary throws on duplicate names; that exception is logged below
                        // and the previous dictionary stays in place.
                        Dictionary<string, GlobalControl> newDict = UniformDatabaseAccess<GlobalControlsDAL>.Instance.GetGlobalControls().ToDictionary(key => key.Name);
                        this.controls = newDict;
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged, not rethrown, so a failed refresh keeps serving the
                    // previous data.
                    ApplicationContext.Current.AuditManager.LogException(e, this);
                }
                finally
                {
                    // Reset in finally so that one failure does not block later reloads.
                    this.isReading = false;
                }
            }
        }

        internal bool IsLocked
        {
            get { return this.isLocked; }
            set { this.isLocked = value; }
        }

        /// <summary>
        /// Loads synchronously before registering with the dispatcher, so the cache is filled
        /// before first use and later refreshes come from RunTask.
        /// </summary>
        public GlobalControls()
            : base()
        {
            this.controlsToDelete = new List<GlobalControl>();
            this.isLocked = false;
            Load(null);

            ApplicationContext.Current.CmsBackgroundThread.RegisterForDispatch((IDispatcherClient)this);
        }
        /// <summary>
        /// Default markup form is %{Name}; for example %{Phone} becomes the Phone control's value
        /// in the given language.
        /// </summary>
        public void ReplaceMarkups(int languageId, StringBuilder sb)
        {
            ReplaceMarkups(languageId, sb, "%{", "}");
        }
        /// <summary>
        /// Only names of cached controls are searched for, so unknown tokens stay in the text. Each
        /// value comes from ctrl[languageId] with its language fallbacks, and a missing value
        /// resolves to GlobalControlValue.Empty.
        /// </summary>
        public void ReplaceMarkups(int languageId, StringBuilder sb, string customPrefix, string customSufix)
        {
            // Reads the dictionary under the lock.
            lock (this)
            {
                foreach (GlobalControl ctrl in this.controls.Values)
                    sb.Replace(customPrefix + ctrl.Name + customSufix, ctrl[languageId].ToString());
            }
        }

        /// <summary>
        /// Returns Empty when no control has this name.
        /// </summary>
        public GlobalControlValue this[string name, int languageId]
        {
            get
            {
                CheckLoad();

                lock (this)
                {
                    GlobalControl ctrl;

                    if (controls.TryGetValue(name, out ctrl))
                        return ctrl[languageId];
                }

                return GlobalControlValue.Empty;
            }
            // Assigning to an unknown name is ignored; no control is created. A non-localizable
            // control, or language 0, stores the value under key 0, where GlobalControl's indexer
            // reads first. Example: setting language 3 on a non-localizable control replaces the
            // entry at key 0.
            set
            {
                CheckLoad();

                lock (this)
                {
                    GlobalControl ctrl;

                    if (controls.TryGetValue(name, out ctrl))
                    {
                        int realLanguageId = languageId;

                        if ((ctrl.IsLocalizable == false) || (languageId == 0))
                            realLanguageId = 0;

                        // Replaces or adds the value, points it at its control and marks the
                        // control dirty for the next Update.
                        if (ctrl.LanguageValues.ContainsKey(realLanguageId))
                        {
                            ctrl.LanguageValues[realLanguageId] = value;
                            value.Owner = ctrl;
                        }
                        else
                        {
                            ctrl.LanguageValues.Add(realLanguageId, value);
                            value.Owner = ctrl;
                        }
                        ctrl.isModified = true;
                    }
                }
            }
        }
        /// <summary>
        /// Returns null rather than Empty for an unknown name, and does not call CheckLoad.
        /// </summary>
        public GlobalControl this[string name]
        {
            get
            {
                lock (this)
                {
                    GlobalControl ctrl;
                    if (controls.TryGetValue(name, out ctrl))
                        return ctrl;
                    return null;
                }
            }
        }
        /// <summary>
        /// Linear search over the cached controls; unsaved controls have a null Id and never match,
        /// and null is returned when nothing matches.
        /// </summary>
        public GlobalControl this[Int32 id]
        {
            get
            {
                GlobalControl control;
                lock (this)
                {
                    control = this.controls.Values.FirstOrDefault(gc => gc.Id.HasValue && gc.Id.Value == id);
                }
                if (control != null)
                    return control;
                return null;
            }
        }
        /// <summary>
        /// Returns the cached dictionary itself, not a copy.
        /// </summary>
        public Dictionary<string, GlobalControl> Controls
        {
            get
            {
                CheckLoad();
                lock (this)
                {
                    return this.controls;
                }
            }
        }
        /// <summary>
        /// Snapshot list built under the lock, so callers can iterate it while the cache is
        /// reloaded or changed.
        /// </summary>
        public List<GlobalControl> GetControls()
        {
            lock(this)
            {
                return this.Controls.Values.ToList();
            }
        }
        /// <summary>
        /// The lookup by Id lets IsAvailableInApi climb from a child to its parent.
        /// </summary>
        public List<GlobalControl> GetControlsForApi()
        {
            List<GlobalControl> allControls = this.GetControls();
            // Controls not yet saved have no Id and are left out of the listing.
            Dictionary<int, GlobalControl> allControlsById = allControls.Where(gc => gc.Id.HasValue).ToDictionary(gc => gc.Id.Value);
            return allControls.Where(c => c.Id.HasValue && IsAvailableInApi(c, allControlsById)).ToList();
        }
        /// <summary>
        /// An explicit AlwaysAvailable or Unavailable setting wins. Otherwise the ACL entry for
        /// this control and the user's roles decides. With no entry, the parent is checked the same
        /// way, and a top-level control without an entry is unavailable. Example: a child with no
        /// setting and no entry, under a parent set to AlwaysAvailable, is available.
        /// </summary>
        private bool IsAvailableInApi(GlobalControl globalControl, Dictionary<int, GlobalControl> allControlsById)
        {
            if (globalControl.ApiAvailability.HasValue)
                switch (globalControl.ApiAvailability.Value)
                {
                    case GlobalControlAvailability.UseAcl: break;
                    case GlobalControlAvailability.AlwaysAvailable: return true;
                    case GlobalControlAvailability.Unavailable: return false;
                }

            MembershipUser user = ApplicationContext.Current.MembershipProvider.GetUser();
            int[] roleIds;
            if (user != null)
                roleIds = user.RoleIDs;
            else
                roleIds = new int[1] { 0 };

            ACLEntry aclEntry;
            if (ApplicationContext.Current.ACLManager.GetACLEntry((byte)Security.CmsObjectType.GlobalVariables, globalControl.Id.Value, (byte)ApplicationContext.Current.MembershipProvider.ApplicationID, roleIds, out aclEntry))
            {
                return (bool)aclEntry.CanAccess;
            }

            // A null ParentId compares as false, so top-level controls stop here.
            if (globalControl.ParentId > 0)
            {
                GlobalControl parentControl;
                // A parent missing from the lookup, such as one without an Id, ends the climb with
                // false.
                allControlsById.TryGetValue(globalControl.ParentId.Value, out parentControl);
                if (parentControl != null)
                {
                    return IsAvailableInApi(parentControl, allControlsById);
                }
            }
            return false;
        }

        /// <summary>
        /// The deletion queue is copied under the lock and the database deletes run outside it;
        /// afterwards only the copied items are removed, so controls queued in the meantime wait
        /// for the next Update.
        /// </summary>
        public void Update()
        {
            if (this.controls != null)
            {
                lock (this)
                {
                    // Starting from the top-level controls and recursing means each parent is
                    // saved, and gets its Id, before its children.
                    this.Update(this.controls.Values.Where(gc => !gc.ParentId.HasValue), this.controls.Values);
                }
            }
            if (this.controlsToDelete != null)
            {
                List<GlobalControl> toDelete;
                lock (this)
                {
                    toDelete = this.controlsToDelete.ToList();
                }
                this.Update(toDelete);
                lock (this)
                {
                    this.controlsToDelete.RemoveAll(gc => toDelete.Contains(gc));
                }
            }
        }
        /// <summary>
        /// A control is saved when its own flag or any of its values' flags is set; its children
        /// are visited in either case.
        /// </summary>
        private void Update(IEnumerable<GlobalControl> ctrlsToUpdate, IEnumerable<GlobalControl> allCtrls)
        {
            foreach (GlobalControl ctrl in ctrlsToUpdate)
            {
                if (ctrl.isModified || ctrl.LanguageValues.Values.Any(v => v.IsModified))
                {
                    UniformDatabaseAccess<GlobalControlsDAL>.Instance.Save(ctrl);
                    // Children created under an unsaved parent point at its temporary key; they
                    // are moved to the new Id, and the ParentId setter marks them modified so the
                    // recursion below saves them too.
                    if (ctrl.tempControlId != null)
                    {
                        allCtrls.Where(c => c.ParentId == ctrl.tempControlId).ToList().ForEach(c => c.ParentId = ctrl.Id);
                        ctrl.tempControlId = null;
                    }
                }
                // Recurses into this control's children, matched by its Id or, when it has none,
                // its temporary key.
                Update(allCtrls.Where(gc => ((gc.ParentId.HasValue) && (gc.ParentId == (ctrl.Id ?? ctrl.tempControlId.Value)))), allCtrls);
            }
        }
        /// <summary>
        /// Deletes each queued control from the database; the caller removes them from the queue
        /// afterwards.
        /// </summary>
        private void Update(IEnumerable<GlobalControl> ctrlsToDelete)
        {
            foreach (GlobalControl ctrl in ctrlsToDelete)
                UniformDatabaseAccess<GlobalControlsDAL>.Instance.Delete(ctrl);
        }

        /// <summary>
        /// Creates a localizable text control with a null Id, an empty value for every site
        /// language and a description named after the control for every admin language. Returns
        /// null when the name is already taken.
        /// </summary>
        public GlobalControl Add(string name)
        {
            lock (this)
            {
                if (this.controls.ContainsKey(name) == false)
                {
                    GlobalControl ctrl = new GlobalControl(null, name, 0, false, ControlType.Text, string.Empty, true, null, DateTime.Now, DateTime.Now, new Dictionary<int, GlobalControlValue>(), new GlobalControlDescriptions());
                    foreach (Language lng in Singleton<Languages>.Instance.LanguageItems)
                        ctrl.LanguageValues.Add(lng.LanguageId, new GlobalControlValue(name, lng.LanguageId, string.Empty, null, null, null, string.Empty));
                    foreach (Int32 alngId in Singleton<AdminLanguages>.Instance.Languages.Select(l => l.LanguageId))
                        ctrl.Descriptions.Add(new GlobalControlDescription(alngId, ctrl.Name, string.Empty));

                    this.controls.Add(name, ctrl);
                    return ctrl;
                }
            }
            return null;
        }
        /// <summary>
        /// An unknown id resolves to null, which Delete(GlobalControl) ignores.
        /// </summary>
        public void Delete(Int32 id)
        {
            this.Delete(this[id]);
        }
        /// <summary>
        /// An unknown name resolves to null, which Delete(GlobalControl) ignores.
        /// </summary>
        public void Delete(string name)
        {
            this.Delete(this[name]);
        }
        /// <summary>
        /// Removes the control from the cache, queues it for database deletion if it has an Id,
        /// then removes its children the same way, recursively. Children are collected under the
        /// lock and deleted after it is released.
        /// </summary>
        public void Delete(GlobalControl gc)
        {
            if (gc != null)
            {
                List<GlobalControl> children;
                lock (this)
                {
                    if (gc.Id.HasValue)
                        this.controlsToDelete.Add(gc);
                    this.controls.Remove(gc.Name);

                    // An unsaved control's children point at its temporary key instead of an Id.
                    children = this.controls.Values.Where(g => g.ParentId.HasValue && g.ParentId == (gc.Id ?? gc.tempControlId)).ToList();
                }
                children.ForEach(g => { Delete(g); });
            }
        }

        public ACLEntry GetDefaultACLEntry()
        {
            MembershipUser mu = ApplicationContext.Current.MembershipProvider.GetUser();
            return GetDefaultACLEntry(mu);
        }
        /// <summary>
        /// Looks up the entry stored under object id 0 for the global variables type and falls back
        /// to ACLEntry.Default.
        /// </summary>
        public ACLEntry GetDefaultACLEntry(MembershipUser mu)
        {
            ACLEntry retVal;
            int[] roleIds;
            if (mu != null)
                roleIds = mu.RoleIDs;
            else
                roleIds = new int[1];

            if (ApplicationContext.Current.ACLManager.GetACLEntry((byte)Security.CmsObjectType.GlobalVariables, 0, (byte)ApplicationContext.Current.MembershipProvider.ApplicationID, roleIds, out retVal))
                return retVal;
            return ACLEntry.Default;
        }

        #region IAuditable Members
        /// <summary>
        /// Source name under which Load logs its exceptions.
        /// </summary>
        public string AuditSourceName
        {
            get { return "GlobalControls"; }
        }
        public string ItemID_Name
        {
            get { return string.Empty; }
        }
        public string ItemName_Description
        {
            get { return string.Empty; }
        }
        #endregion

        #region IDispatcherClient Members
        /// <summary>
        /// Each dispatcher tick runs a full flush and reload.
        /// </summary>
        void IDispatcherClient.RunTask()
        {
            Load(null);
        }
        /// <summary>
        /// Interval read from configuration on each access.
        /// </summary>
        TimeSpan IDispatcherClient.DispatchInterval
        {
            get { return Settings.Configuration.AppSettings.CacheGlobalVarTime; }
        }
        #endregion
    }
}
