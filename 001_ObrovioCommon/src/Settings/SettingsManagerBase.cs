/*
 * Keeps an in-memory copy of typed settings rows that a data-access object reads from the store,
 * in two maps that share one lock. The by-name map holds the row that applies to this machine or
 * application, and the scoped map, keyed by name, '@' and scope name, holds every row. The
 * constructor loads all rows and turns on auditing. Each later UpdateLoop call then merges changed
 * rows (or all rows once eight incremental reads have run), raises created or updated events, and
 * writes back settings flagged new or modified. NewSetting and Remove also write to the store at
 * once, and NewScope only adds to the maps. While auditing is on, the manager's events and each
 * setting's changing event are logged through the application's audit manager, with password
 * values masked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Obrovio.Common.Security.Auditing;

namespace Obrovio.Common.Settings
{
    /// <summary>
    /// 系统配置管理核心类。
    /// 
    /// 该类负责加载、缓存、刷新和持久化系统配置项（Settings）。
    /// 支持全局、应用、机器、自定义等作用域（Scope）下的配置管理，并支持配置变更的审计日志记录。
    /// 可在初始化时指定数据库连接名（connectionStringName）。
    /// 
    /// 设计要点：
    /// 1. 采用字典缓存所有配置项，提升读取效率；
    /// 2. 支持配置的新增、修改、删除与刷新，自动同步数据库；
    /// 3. 支持多作用域（全局/应用/机器/自定义）；
    /// 4. 配置变更可触发事件并写入审计日志。
    /// </summary>
    public abstract class SettingsManagerBase : IAuditable, ISettingsManager
    {
        /// <summary>
        /// 配置项变更事件委托。
        /// </summary>
        public delegate void SettingEvent(Setting setting);

        /// <summary>
        /// 配置项创建事件。
        /// </summary>
        public event SettingEvent OnSettingCreated;
        /// <summary>
        /// 配置项删除事件。
        /// </summary>
        public event SettingEvent OnSettingRemoved;
        /// <summary>
        /// 配置项更新事件。
        /// </summary>
        public event SettingEvent OnSettingUpdated;

        /// <summary>
        /// 全量刷新配置的间隔次数（每N次增量刷新后进行一次全量）。
        /// </summary>
        private const int FullReadInterval = 8;
        /// <summary>
        /// 是否默认开启审计。
        /// </summary>
        private const bool AuditEnabledByDefault = true;
        /// <summary>
        /// 配置名与作用域之间的分隔符。
        /// </summary>
        private const string NameScopeSeparator = "@";

        // 审计相关常量
        private const string E_SettingCreated = "Created";
        private const string E_SettingRemoved = "Removed";
        private const string E_SettingUpdated = "Updated";
        private const string E_SettingChanging = "Changing";
        /// <summary>
        /// Templates filled with string.Format by the audit handlers below: the created message
        /// takes name, type and value text, the changing message takes name, old and new value
        /// text, and the other two take only the name.
        /// </summary>
        private const string E_SettingCreated_Msg = "New setting '{0}' of type '{1}' with value '{2}' has been created.";
        private const string E_SettingRemoved_Msg = "Setting '{0}' has been removed.";
        private const string E_SettingUpdated_Msg = "Setting '{0}' was modified on another server and has been updated.";
        private const string E_SettingChanging_Msg = "Setting '{0}' has changed its value from '{1}' to '{2}'.";

        /// <summary>
        /// 所有配置项的主缓存（Key为配置名）。
        /// </summary>
        private Dictionary<string, Setting> settings;
        /// <summary>
        /// 配置项的作用域缓存（Key为配置名+分隔符+作用域名）。
        /// </summary>
        private Dictionary<string, Setting> settingsByScope;
        /// <summary>
        /// 增量刷新计数器。
        /// </summary>
        private int readCount;
        /// <summary>
        /// 上次刷新时间。
        /// </summary>
        private DateTime dtLastRead;
        /// <summary>
        /// 是否已开启审计。
        /// </summary>
        private volatile bool auditEnabled;
        /// <summary>
        /// 应用缓存（应用名-应用ID）。
        /// </summary>
        private List<KeyValuePair<string, int>> applicationsCache;
        /// <summary>
        /// 机器缓存。
        /// </summary>
        private CacheItem<List<string>> machinesCache;
        /// <summary>
        /// 数据访问层对象。
        /// </summary>
        private SettingsDAL settingsDAL;
        /// <summary>
        /// 应用名称（用于作用域区分）。
        /// </summary>
        public virtual string ApplicationName
        {
            // Read from the current application context on every access, and overridable; it
            // decides which Application-scoped rows count as this application's, and which scope
            // name copies of empty-scope application rows receive.
            get
            {
                return ApplicationContext.Current.ApplicationName;
            }
        }

        /// <summary>
        /// 将配置项加入内存字典，按作用域类型分类，确保全局、应用、机器、自定义作用域的正确缓存。
        /// </summary>
        private void AddSettingToDictionaries(Setting setting)
        {
            // Set only when an empty-scope machine or application row is copied into this
            // process's scope; the copy then goes into both maps beside the original.
            Setting scopedSetting = null;
            // A setting enters the by-name map when it is global or targets this machine or this
            // application. A machine or application row takes the name over from a global row,
            // and a global row does not replace an override already loaded.
            if (setting.SettingScope == ScopeType.Global ||
                (setting.SettingScope == ScopeType.Machine && setting.ScopeName == Environment.MachineName) ||
                (setting.SettingScope == ScopeType.Application && setting.ScopeName == ApplicationName))
            {
                if (setting.SettingScope != ScopeType.Global || !settings.ContainsKey(setting.Name))
                    settings[setting.Name] = setting;
            }
            else if (setting.SettingScope == ScopeType.Custom &&
                     string.IsNullOrEmpty(setting.ScopeName) && !settings.ContainsKey(setting.Name))
            {
                // Custom rows never match the process, so only those with an empty scope name
                // enter the by-name map, and only when no row holds the name yet.
                settings.Add(setting.Name, setting);
            }
            else if (setting.SettingScope != ScopeType.Global &&
                     string.IsNullOrEmpty(setting.ScopeName) && !settings.ContainsKey(setting.Name))
            {
                // Example: row Timeout, Application scope, empty scope name, application 'Web', no
                // Timeout in the by-name map yet: the copy gets scope name 'Web' and becomes the
                // by-name entry, and both 'Timeout@' and 'Timeout@Web' end up in the scoped map. A
                // Machine row takes the machine name instead.
                scopedSetting = new Setting(setting,
                    setting.SettingScope == ScopeType.Application ? ApplicationName :
                    setting.SettingScope == ScopeType.Machine ? Environment.MachineName : string.Empty);
                settings.Add(scopedSetting.Name, scopedSetting);
            }
            // Every row, whether it applies here or not, is kept under name + '@' + scope name;
            // Dictionary.Add throws ArgumentException when that key is already present, so callers
            // must pass only rows whose key is not loaded yet.
            settingsByScope.Add(setting.Name + NameScopeSeparator + setting.ScopeName, setting);
            if (scopedSetting != null)
                settingsByScope.Add(scopedSetting.Name + NameScopeSeparator + scopedSetting.ScopeName, scopedSetting);
        }

        /// <summary>
        /// 从数据库全量加载所有配置项到内存缓存，并刷新时间戳，确保本地缓存与数据库一致。
        /// </summary>
        private void LoadSettings()
        {
            // Runs from the constructor and takes no lock. Rows are added in table order, which
            // matters: an empty-scope row is copied into this scope only if no row with that name
            // is already in the by-name map.
            DataTable dt = settingsDAL.GetAllSettings();
            Setting setting;
            foreach (DataRow row in dt.Rows)
            {
                setting = new Setting(row);
                AddSettingToDictionaries(setting);
            }
            // The timestamp is where the next incremental read starts, and the reset counter makes
            // the first eight UpdateLoop calls after loading incremental.
            dtLastRead = DateTime.Now;
            readCount = 0;
            dt.Dispose();
            dt = null;
        }

        /// <summary>
        /// 执行一次配置同步，支持增量和全量读取，处理新增和修改，
        /// 并触发对应事件（OnSettingCreated、OnSettingUpdated），随后将本地新增或修改的配置写回数据库。
        /// </summary>
        protected void UpdateLoop()
        {
            // Any exception other than a thread abort is logged and ends the call; what was merged
            // or written before it stays, and flags left set make the next call try those writes
            // again.
            try
            {
                bool flag;
                DataTable dt;
                // Example: after loading readCount is 0; the next eight calls each read rows
                // changed since dtLastRead and raise it to 8, so the ninth call reads every row
                // and resets it to 0.
                if (readCount >= FullReadInterval)
                {
                    dt = settingsDAL.GetAllSettings();
                    readCount = 0;
                }
                else
                {
                    // dtLastRead moves to now right after the query, and is set again once merging
                    // ends.
                    dt = settingsDAL.RefreshSettings(dtLastRead);
                    dtLastRead = DateTime.Now;
                    readCount++;
                }
                // This takes the lock on the by-name map, the same object Remove, NewScope, the
                // NewSetting overloads and the indexers lock.
                lock (settings)
                {
                    Setting setting;
                    foreach (DataRow row in dt.Rows)
                    {
                        // When a cached object already exists it is updated in place rather than
                        // replaced, so references held by callers and handlers attached to that
                        // object stay in effect.
                        setting = new Setting(row);
                        // Records that an event was already raised for this row through the
                        // by-name map, so the scoped-map step below does not raise a second one
                        // for it.
                        flag = false;
                        // 检查全局、自定义、机器或应用作用域是否匹配，并更新或添加设置
                        if (setting.SettingScope == ScopeType.Global ||
                            (setting.SettingScope == ScopeType.Custom && string.IsNullOrEmpty(setting.ScopeName)) ||
                            (setting.SettingScope == ScopeType.Machine && setting.ScopeName == Environment.MachineName) ||
                            (setting.SettingScope == ScopeType.Application && setting.ScopeName == ApplicationName))
                        {
                            // 如果设置存在，更新
                            if (settings.ContainsKey(setting.Name))
                            {
                                // Only a strictly newer DateChanged replaces the cached values; an
                                // equal or older row leaves the cache unchanged.
                                if (settings[setting.Name].DateChanged < setting.DateChanged)
                                {
                                    settings[setting.Name].Update(setting);
                                    if (OnSettingUpdated != null)
                                        OnSettingUpdated(settings[setting.Name]);
                                    flag = true;
                                }
                            }
                            else
                            {
                                // As in loading, only custom rows with an empty scope name go
                                // into the by-name map here.
                                settings.Add(setting.Name, setting);
                                // With auditing on, the created handler also attaches the
                                // change-audit handler to this new object.
                                if (OnSettingCreated != null)
                                    OnSettingCreated(setting);
                                flag = true;
                            }
                        }

                        // The scoped map is merged by full key, so rows for other machines or
                        // applications are kept current as well, and a new key is added even when
                        // the row does not apply to this process.
                        if (settingsByScope.ContainsKey(setting.Name + NameScopeSeparator + setting.ScopeName))
                        {
                            if (settingsByScope[setting.Name + NameScopeSeparator + setting.ScopeName].DateChanged < setting.DateChanged)
                            {
                                settingsByScope[setting.Name + NameScopeSeparator + setting.ScopeName].Update(setting);
                                // The updated event fires here only when none fired above, for
                                // example for a row scoped to another application.
                                if (!flag && OnSettingUpdated != null)
                                    OnSettingUpdated(settingsByScope[setting.Name + NameScopeSeparator + setting.ScopeName]);
                            }
                        }
                        else
                        {
                            settingsByScope.Add(setting.Name + NameScopeSeparator + setting.ScopeName, setting);
                            if (!flag && OnSettingCreated != null)
                                OnSettingCreated(setting);
                        }
                    }

                    // 将已修改（且非新建）的配置更新到数据库，并将新建的配置插入数据库
                    foreach (Setting setting2 in settingsByScope.Values)
                    {
                        // Write-back over every scoped entry, including ones merged just now. A
                        // modified entry that is not new is updated and a new entry is inserted.
                        // Flags are cleared only when the data-access call returns true, so a
                        // failed write is retried on the next call. The cast unboxes the value
                        // property that matches SettingType to the type the overload takes.
                        switch (setting2.SettingType)
                        {
                            case SettingType.Boolean:
                                // The !IsNew test keeps an entry that is both new and modified
                                // from being sent as an update before it exists in the store; the
                                // insert below handles it.
                                if (setting2.IsModified && !setting2.IsNew)
                                {
                                    if (settingsDAL.UpdateSetting(setting2.Name, setting2.ScopeName, setting2.Description, setting2.DateChanged, (bool)setting2.Bool_Value))
                                        setting2.IsModified = false;
                                }
                                // A successful insert clears both flags, so later passes skip the
                                // entry until it changes again.
                                if (setting2.IsNew)
                                {
                                    if (settingsDAL.NewSetting(setting2.Name, setting2.ScopeName, setting2.SettingScope,
                                            setting2.Description, setting2.DateChanged, (bool)setting2.Bool_Value))
                                    {
                                        setting2.IsModified = false;
                                        setting2.IsNew = false;
                                    }
                                }
                                break;
                            // This case and the Double, Int and String cases repeat the Boolean
                            // steps with their own typed value.
                            case SettingType.DateTime:
                                if (setting2.IsModified && !setting2.IsNew)
                                {
                                    if (settingsDAL.UpdateSetting(setting2.Name, setting2.ScopeName, setting2.Description, setting2.DateChanged, (DateTime)setting2.DateTime_Value))
                                        setting2.IsModified = false;
                                }
                                if (setting2.IsNew)
                                {
                                    if (settingsDAL.NewSetting(setting2.Name, setting2.ScopeName, setting2.SettingScope,
                                            setting2.Description, setting2.DateChanged, (DateTime)setting2.DateTime_Value))
                                    {
                                        setting2.IsModified = false;
                                        setting2.IsNew = false;
                                    }
                                }
                                break;
                            case SettingType.Double:
                                if (setting2.IsModified && !setting2.IsNew)
                                {
                                    if (settingsDAL.UpdateSetting(setting2.Name, setting2.ScopeName, setting2.Description, setting2.DateChanged, (double)setting2.Double_Value))
                                        setting2.IsModified = false;
                                }
                                if (setting2.IsNew)
                                {
                                    if (settingsDAL.NewSetting(setting2.Name, setting2.ScopeName, setting2.SettingScope,
                                            setting2.Description, setting2.DateChanged, (double)setting2.Double_Value))
                                    {
                                        setting2.IsModified = false;
                                        setting2.IsNew = false;
                                    }
                                }
                                break;
                            case SettingType.Int:
                                if (setting2.IsModified && !setting2.IsNew)
                                {
                                    if (settingsDAL.UpdateSetting(setting2.Name, setting2.ScopeName, setting2.Description, setting2.DateChanged, (int)setting2.Int_Value))
                                        setting2.IsModified = false;
                                }
                                if (setting2.IsNew)
                                {
                                    if (settingsDAL.NewSetting(setting2.Name, setting2.ScopeName, setting2.SettingScope,
                                            setting2.Description, setting2.DateChanged, (int)setting2.Int_Value))
                                    {
                                        setting2.IsModified = false;
                                        setting2.IsNew = false;
                                    }
                                }
                                break;
                            case SettingType.String:
                                if (setting2.IsModified && !setting2.IsNew)
                                {
                                    if (settingsDAL.UpdateSetting(setting2.Name, setting2.ScopeName, setting2.Description, setting2.DateChanged, (string)setting2.String_Value))
                                        setting2.IsModified = false;
                                }
                                if (setting2.IsNew)
                                {
                                    if (settingsDAL.NewSetting(setting2.Name, setting2.ScopeName, setting2.SettingScope,
                                            setting2.Description, setting2.DateChanged, (string)setting2.String_Value))
                                    {
                                        setting2.IsModified = false;
                                        setting2.IsNew = false;
                                    }
                                }
                                break;
                            // Password settings are not written in this pass, so their IsModified
                            // and IsNew flags stay as they are.
                            case SettingType.Password:
                                break;
                            default:
                                break;
                        }
                    }
                }
                // Set after the merge too, so the next incremental read starts from the end of
                // this call; this also covers the full-read branch, which does not set it above.
                dtLastRead = DateTime.Now;
                dt.Dispose();
                dt = null;
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                // Logged with this manager as the audit source and not rethrown, so the caller
                // never sees the exception.
                ApplicationContext.Current.AuditManager.LogException(ex, this);
            }
        }

        /// <summary>
        /// 构造函数，使用默认连接名初始化配置管理器，加载所有配置项并启用审计。
        /// </summary>
        public SettingsManagerBase()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// 构造函数，指定数据库连接名后加载配置。
        /// </summary>
        public SettingsManagerBase(string connectionStringName)
        {
            // Both maps must exist before LoadSettings fills them.
            settings = new Dictionary<string, Setting>();
            settingsByScope = new Dictionary<string, Setting>();
            settingsDAL = new SettingsDAL();
            settingsDAL.ConnectionStringName = connectionStringName;
            // Loading comes before auditing, so loaded rows raise no created events;
            // EnableAuditing then attaches the change handler to each setting in the by-name map.
            LoadSettings();
            readCount = 0;
            EnableAuditing();
        }

        /// <summary>
        /// Called by both indexers before every lookup; it does nothing here, and a derived class
        /// can override it to run its own step before each read.
        /// </summary>
        protected virtual void EnsureUpdateLoopIsRunning()
        {
        }

        /// <summary>
        /// Returns the setting that applies to this process for the name, or null; the lookup holds
        /// the same lock as UpdateLoop's merge.
        /// </summary>
        public Setting this[string name] { get { EnsureUpdateLoopIsRunning(); lock (settings) { if (settings.TryGetValue(name, out var s)) return s; } return null; } }
        /// <summary>
        /// Looks up the exact row stored under name + '@' + scopeName, or returns null.
        /// </summary>
        public Setting this[string name, string scopeName] { get { EnsureUpdateLoopIsRunning(); lock (settings) { if (settingsByScope.TryGetValue(name + NameScopeSeparator + scopeName, out var s)) return s; } return null; } }

        /// <summary>
        /// Assigns the value and then clears IsModified, so UpdateLoop's write-back skips this
        /// change; a null setting is ignored.
        /// </summary>
        protected void UpdateWithoutModification(Setting setting, object value)
        {
            if (setting != null)
            {
                setting.Value = value;
                setting.IsModified = false;
            }
        }

        /// <summary>
        /// Checks only the by-name map, and without taking the lock.
        /// </summary>
        public bool Exists(string name)
        {
            return settings.ContainsKey(name);
        }

        /// <summary>
        /// Checks the scoped map by the full 'name@scope' key, without the lock.
        /// </summary>
        public bool Exists(string name, string scopeName)
        {
            return settingsByScope.ContainsKey(name + NameScopeSeparator + scopeName);
        }

        /// <summary>
        /// Counts by-name entries only, one per name that applies to this process, not the scoped
        /// rows.
        /// </summary>
        public int Count
        {
            get { return settings.Count; }
        }

        /// <summary>
        /// Creates an Application-scoped setting with an empty scope name. Example:
        /// NewSetting("Port", 80) in application 'Web', with no Port yet, adds 'Port@', and
        /// AddSettingToDictionaries adds a copy scoped to 'Web' that becomes the by-name entry.
        /// </summary>
        public bool NewSetting(string name, int value)
        {
            return NewSetting(name, string.Empty, ScopeType.Application, value);
        }

        /// <summary>
        /// Returns false, with no event or store call, when name@scopeName already exists.
        /// Otherwise the setting enters both maps, raises the created event, is inserted through
        /// the data-access object at once, and has both flags cleared whether or not the insert
        /// reported success, so UpdateLoop does not retry it.
        /// </summary>
        public bool NewSetting(string name, string scopeName, ScopeType scopeType, int value)
        {
            lock (settings)
            {
                if (!Exists(name, scopeName))
                {
                    Setting setting = new Setting(name, SettingType.Int, DateTime.Now, value, scopeName, scopeType);
                    AddSettingToDictionaries(setting);
                    if (OnSettingCreated != null)
                        OnSettingCreated(setting);
                    settingsDAL.NewSetting(setting.Name, setting.ScopeName, setting.SettingScope, setting.Description, setting.DateChanged, (int)setting.Int_Value);
                    setting.IsModified = false;
                    // The recursive call below takes the lock again, which Monitor allows on the
                    // same thread; it creates the empty-scope row with the same value and scope
                    // type when missing, and stops there because its own key then exists. Example:
                    // NewSetting("Port", "Web", Application, 80) adds 'Port@Web', then 'Port@'.
                    setting.IsNew = false;

                    // 同时创建作用域名为空的默认设置
                    if (!Exists(name, string.Empty))
                        NewSetting(name, string.Empty, scopeType, value);
                    return true;
                }
            }
            return false;
        }

        public bool NewSetting(string name, double value)
        {
            return NewSetting(name, string.Empty, ScopeType.Application, value);
        }

        /// <summary>
        /// Same steps as the int overload, creating a Double setting.
        /// </summary>
        public bool NewSetting(string name, string scopeName, ScopeType scopeType, double value)
        {
            lock (settings)
            {
                if (!Exists(name, scopeName))
                {
                    Setting setting = new Setting(name, SettingType.Double, DateTime.Now, value, scopeName, scopeType);
                    AddSettingToDictionaries(setting);
                    if (OnSettingCreated != null)
                        OnSettingCreated(setting);
                    settingsDAL.NewSetting(setting.Name, setting.ScopeName, setting.SettingScope, setting.Description, setting.DateChanged, (double)setting.Double_Value);
                    setting.IsModified = false;
                    setting.IsNew = false;

                    // 同时创建作用域名为空的默认设置
                    if (!Exists(name, string.Empty))
                        NewSetting(name, string.Empty, scopeType, value);
                    return true;
                }
            }
            return false;
        }

        public bool NewSetting(string name, DateTime value)
        {
            return NewSetting(name, string.Empty, ScopeType.Application, value);
        }

        /// <summary>
        /// Same steps as the int overload, creating a DateTime setting.
        /// </summary>
        public bool NewSetting(string name, string scopeName, ScopeType scopeType, DateTime value)
        {
            lock (settings)
            {
                if (!Exists(name, scopeName))
                {
                    Setting setting = new Setting(name, SettingType.DateTime, DateTime.Now, value, scopeName, scopeType);
                    AddSettingToDictionaries(setting);
                    if (OnSettingCreated != null)
                        OnSettingCreated(setting);
                    settingsDAL.NewSetting(setting.Name, setting.ScopeName, setting.SettingScope, setting.Description, setting.DateChanged, (DateTime)setting.DateTime_Value);
                    setting.IsModified = false;
                    setting.IsNew = false;

                    // 同时创建作用域名为空的默认设置
                    if (!Exists(name, string.Empty))
                        NewSetting(name, string.Empty, scopeType, value);
                    return true;
                }
            }
            return false;
        }

        public bool NewSetting(string name, string value)
        {
            return NewSetting(name, string.Empty, ScopeType.Application, value);
        }

        /// <summary>
        /// Same steps as the int overload, creating a String setting.
        /// </summary>
        public bool NewSetting(string name, string scopeName, ScopeType scopeType, string value)
        {
            lock (settings)
            {
                if (!Exists(name, scopeName))
                {
                    Setting setting = new Setting(name, SettingType.String, DateTime.Now, value, scopeName, scopeType);
                    AddSettingToDictionaries(setting);
                    if (OnSettingCreated != null)
                        OnSettingCreated(setting);
                    settingsDAL.NewSetting(setting.Name, setting.ScopeName, setting.SettingScope, setting.Description, setting.DateChanged, (string)setting.String_Value);
                    setting.IsModified = false;
                    setting.IsNew = false;

                    // 同时创建作用域名为空的默认设置
                    if (!Exists(name, string.Empty))
                        NewSetting(name, string.Empty, scopeType, value);
                    return true;
                }
            }
            return false;
        }

        public bool NewSetting(string name, bool value)
        {
            return NewSetting(name, string.Empty, ScopeType.Application, value);
        }

        /// <summary>
        /// Same steps as the int overload, creating a Boolean setting.
        /// </summary>
        public bool NewSetting(string name, string scopeName, ScopeType scopeType, bool value)
        {
            lock (settings)
            {
                if (!Exists(name, scopeName))
                {
                    Setting setting = new Setting(name, SettingType.Boolean, DateTime.Now, value, scopeName, scopeType);
                    AddSettingToDictionaries(setting);
                    if (OnSettingCreated != null)
                        OnSettingCreated(setting);
                    settingsDAL.NewSetting(setting.Name, setting.ScopeName, setting.SettingScope, setting.Description, setting.DateChanged, (bool)setting.Bool_Value);
                    setting.IsModified = false;
                    setting.IsNew = false;

                    // 同时创建作用域名为空的默认设置
                    if (!Exists(name, string.Empty))
                        NewSetting(name, string.Empty, scopeType, value);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the row stored under 'name@' into scopeName and adds the copy to the maps.
        /// Returns false if name@scopeName already exists or there is no such row to copy. No event
        /// is raised and nothing is written to the store here.
        /// </summary>
        public bool NewScope(string name, string scopeName)
        {
            lock (settings)
            {
                if (!settingsByScope.ContainsKey(name + NameScopeSeparator + scopeName))
                {
                    if (settingsByScope.TryGetValue(name + NameScopeSeparator, out Setting setting))
                    {
                        Setting newSetting = new Setting(setting, scopeName);
                        AddSettingToDictionaries(newSetting);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the by-name entry and every scoped row whose key starts with 'name@', raises the
        /// removed event with the by-name object, and deletes by name in the store. Returns true
        /// whenever the unlocked Exists check found the name.
        /// </summary>
        public bool Remove(string name)
        {
            bool flag;
            if (Exists(name))
            {
                Setting setting;
                lock (settings)
                {
                    setting = settings[name];
                    flag = settings.Remove(name);
                }

                lock (settings)
                {
                    // Keys are copied to a list first because a Dictionary cannot change while its
                    // keys are enumerated. Example: removing 'Port' drops 'Port@' and 'Port@Web'.
                    List<string> keys = settingsByScope.Keys.Where(k => k.StartsWith(name + NameScopeSeparator)).ToList();
                    keys.ForEach(key => settingsByScope.Remove(key));
                }

                // With auditing on, the removed handler detaches the change-audit handler and logs
                // a warning.
                if (flag)
                {
                    if (OnSettingRemoved != null)
                        OnSettingRemoved(setting);
                }
                settingsDAL.DeleteSetting(name);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes one scoped row and deletes that row from the store; the by-name map is not
        /// touched.
        /// </summary>
        public bool Remove(string name, string scopeName)
        {
            if (Exists(name, scopeName))
            {
                bool flag;
                Setting setting;
                lock (settings)
                {
                    settingsByScope.TryGetValue(name + NameScopeSeparator + scopeName, out setting);
                    flag = settingsByScope.Remove(name + NameScopeSeparator + scopeName);
                }
                if (flag && setting != null)
                {
                    if (OnSettingRemoved != null)
                        OnSettingRemoved(setting);
                }
                settingsDAL.DeleteSetting(name, scopeName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Subscribes the three audit handlers and attaches the change handler to each setting now
        /// in the by-name map; settings held only in the scoped map get none here. The auditEnabled
        /// check makes a repeated call do nothing, so handlers are not attached twice.
        /// </summary>
        public void EnableAuditing()
        {
            if (!auditEnabled)
            {
                OnSettingCreated += SettingsManager_OnSettingCreated;
                OnSettingRemoved += SettingsManager_OnSettingRemoved;
                OnSettingUpdated += SettingsManager_OnSettingUpdated;
                foreach (Setting setting in settings.Values)
                    setting.OnSettingChanging += Setting_OnSettingChanging;
                auditEnabled = true;
            }
        }

        /// <summary>
        /// Reverses EnableAuditing for the events and for each setting now in the by-name map, and
        /// does nothing when auditing is already off.
        /// </summary>
        public void DisableAuditing()
        {
            if (auditEnabled)
            {
                OnSettingCreated -= SettingsManager_OnSettingCreated;
                OnSettingRemoved -= SettingsManager_OnSettingRemoved;
                OnSettingUpdated -= SettingsManager_OnSettingUpdated;
                foreach (Setting setting in settings.Values)
                    setting.OnSettingChanging -= Setting_OnSettingChanging;
                auditEnabled = false;
            }
        }

        /// <summary>
        /// 生成审计日志中显示的配置值，密码类型的值不写入日志。
        /// </summary>
        private static string GetAuditValueText(Setting setting, object value)
        {
            // Example: a Password setting is logged as '******' for both old and new value; other
            // values use ToString, and null becomes 'null'.
            if (setting.SettingType == SettingType.Password)
                return "******";
            return value == null ? "null" : value.ToString();
        }

        /// <summary>
        /// Logs each value change as a warning under the current user's name, with old and new
        /// value text, and sets Cancel to false.
        /// </summary>
        protected virtual void Setting_OnSettingChanging(Setting setting, object oldValue, object newValue, ref bool Cancel)
        {
            ApplicationContext.Current.AuditManager.LogEntry(ApplicationContext.Current.AuditManager.Create(this,
                ApplicationContext.Current.CurrentUser.UserName, E_SettingChanging, string.Format(E_SettingChanging_Msg, setting.Name,
                    GetAuditValueText(setting, oldValue), GetAuditValueText(setting, newValue)), AuditType.Warning, null, setting.Name));
            Cancel = false;
        }

        /// <summary>
        /// Raised only from UpdateLoop, when a newer row arrives from the store; logged as
        /// information.
        /// </summary>
        protected virtual void SettingsManager_OnSettingUpdated(Setting setting)
        {
            ApplicationContext.Current.AuditManager.LogEntry(ApplicationContext.Current.AuditManager.Create(this,
                ApplicationContext.Current.CurrentUser.UserName, E_SettingUpdated, string.Format(E_SettingUpdated_Msg, setting.Name), AuditType.Information, null, setting.Name));
        }

        /// <summary>
        /// Detaches the change handler first so the removed object is no longer audited, then logs
        /// a warning.
        /// </summary>
        protected virtual void SettingsManager_OnSettingRemoved(Setting setting)
        {
            setting.OnSettingChanging -= Setting_OnSettingChanging;
            ApplicationContext.Current.AuditManager.LogEntry(ApplicationContext.Current.AuditManager.Create(this,
                ApplicationContext.Current.CurrentUser.UserName, E_SettingRemoved, string.Format(E_SettingRemoved_Msg, setting.Name), AuditType.Warning, null, setting.Name));
        }

        /// <summary>
        /// Attaches the change handler so later value changes are audited, then logs name, type and
        /// value text. Settings added by NewScope or copied in AddSettingToDictionaries raise no
        /// created event and get no handler from here.
        /// </summary>
        protected virtual void SettingsManager_OnSettingCreated(Setting setting)
        {
            setting.OnSettingChanging += Setting_OnSettingChanging;
            ApplicationContext.Current.AuditManager.LogEntry(ApplicationContext.Current.AuditManager.Create(this,
                ApplicationContext.Current.CurrentUser.UserName, E_SettingCreated, string.Format(E_SettingCreated_Msg, setting.Name, setting.SettingType.ToString(), GetAuditValueText(setting, setting.Value)), AuditType.Information, null, setting.Name));
        }

        /// <summary>
        /// Reads only the first column of each row and keeps the list for 60 seconds after the
        /// cache item's LastRefresh. This machine's name and an empty string are appended when the
        /// store lacks them. Example: rows 'A' and 'B' on machine 'C' give A, B, C and an empty
        /// string.
        /// </summary>
        public List<string> GetMachineNames()
        {
            if (machinesCache == null || (machinesCache != null && DateTime.Now.Subtract(machinesCache.LastRefresh).TotalSeconds > 60))
            {
                bool machineNameFound = false,
                     emptyNameFound = false;
                var ret = settingsDAL.GetMachineNames().AsEnumerable().Select(dr => dr[0].ToString()).ToList();
                foreach (string item in ret)
                {
                    if (item == Environment.MachineName)
                        machineNameFound = true;
                    if (item == string.Empty)
                        emptyNameFound = true;
                }
                if (machineNameFound == false)
                    ret.Add(Environment.MachineName);
                if (emptyNameFound == false)
                    ret.Add(string.Empty);
                machinesCache = new CacheItem<List<string>>(ret);
            }
            return machinesCache.Item;
        }

        /// <summary>
        /// Read once and kept for the life of this manager, with no expiry unlike the machine list;
        /// Convert.ToInt32 throws if an id value cannot be converted.
        /// </summary>
        public List<KeyValuePair<string, int>> GetApplications()
        {
            if (applicationsCache == null)
            {
                applicationsCache = settingsDAL.GetApplications().AsEnumerable().Select(dr => new KeyValuePair<string, int>(dr["APP_ApplicationName"].ToString(),
                    Convert.ToInt32(dr["APP_ApplicationId"]))).ToList();
            }
            return applicationsCache;
        }

        /// <summary>
        /// Builds a new list from the cached pairs on each call, adding this application's name and
        /// an empty string when missing, so the cache itself is not changed.
        /// </summary>
        public List<string> GetApplicationNames()
        {
            var ret = GetApplications().Select(
                keyValuePair => keyValuePair.Key).ToList();
            if (ret.Contains(ApplicationName) == false)
                ret.Add(ApplicationName);
            if (ret.Contains(string.Empty) == false)
                ret.Add(string.Empty);
            return ret;
        }

        /// <summary>
        /// Part of IAuditable: a fixed source name for this manager.
        /// </summary>
        public string AuditSourceName
        {
            get
            {
                return "SettingsManager";
            }
        }

        public string ItemID_Name
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Labels the item value each audit entry above carries, which is the setting name.
        /// </summary>
        public string ItemName_Description
        {
            get
            {
                return "Setting Name";
            }
        }
    }
}
