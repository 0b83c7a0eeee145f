/*
 * Loads the values of template controls for tree items, per language, either from the database or
 * from temporary preview data, and holds temporary edits until they are written back. Database
 * reads go through dataItemsCache, keyed by tree item and language, which is bypassed when
 * ignoreCache is set or the application runs as backend. A failed single-item read falls back to
 * persistentCache, which FillPersistentCache fills in advance. Temporary data is identified by a
 * guid: SaveTemporary edits an in-memory TemplateData kept in dictToUpdate, and UpdatePendingData
 * must then serialize it to the preview table and evict its dataCache entry.
 * GetTemplateControlValue turns database rows and stored values into typed control values.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

using Obrovio.CMS.DAL;
using Obrovio.CMS.Pages;
using Obrovio.Common;
using Obrovio.CMS.Http;
using Obrovio.CMS.Settings;
using Obrovio.Common.DAL;
using Obrovio.Common.Extensions;
using Obrovio.Common.Security.Auditing;
namespace Obrovio.CMS.Templates {
    public class TemplatesDataAccess : Singleton<TemplatesDataAccess>, IAuditable {
        private TemplatesDataItemsCache dataItemsCache;
        private TemplatesDataCache dataCache;
        /// <summary>
        /// Temporary edits not yet stored, keyed by preview guid; accessed under lock(this), and
        /// UpdatePendingData removes each entry as it is written.
        /// </summary>
        private Dictionary<Guid, TemplateData> dictToUpdate = new Dictionary<Guid, TemplateData>();
        /// <summary>
        /// Static, so every instance shares it; keyed by (tree item id, language id) and read when
        /// a database read throws. A fresh load replaces an entry only if its key already exists;
        /// new keys come only from FillPersistentCache.
        /// </summary>
        private static Dictionary<KeyValuePair<int, int>, TemplateDataItem> persistentCache = new Dictionary<KeyValuePair<int, int>, TemplateDataItem>();

        /// <summary>
        /// Marked serializable because UpdatePendingData writes it with BinaryFormatter and
        /// GetTemplateData reads it back, so its members are what the preview table holds.
        /// </summary>
        [Serializable]
        public class TemplateData {
            /// <summary>
            /// Tree item the preview belongs to, if any; the temporary read falls back to its
            /// database values when a language is missing.
            /// </summary>
            public int? InstanceId { get; set; }
            public int TemplateId { get; set; }
            public Dictionary<int, TemplateLanguage> Languages { get; set; }
        }

        [Serializable]
        public class TemplateLanguage {
            public int LanguageId { get; set; }
            public Dictionary<string, ControlData> Controls { get; set; }
        }

        [Serializable]
        public class ControlData {
            public string ControlId { get; set; }
            public ControlType Type { get; set; }
            public TemplateControlValue Value { get; set; }
        }

        public TemplatesDataAccess() : base() {
            this.dataItemsCache = new TemplatesDataItemsCache();
            this.dataCache = new TemplatesDataCache();
            ApplicationContext.Current.CmsBackgroundThread.RegisterForDispatch(dataItemsCache);
            ApplicationContext.Current.CmsBackgroundThread.RegisterForDispatch(this.dataCache);
        }

        /// <summary>
        /// Gives a key only for a Database source that has both a tree item id and a language; an
        /// empty string tells callers to skip the cache. Example: DatabaseId 42 and language 3 give
        /// "TreeItem_42L3", the same as the int overload, so single and batch reads share cache
        /// entries.
        /// </summary>
        private string CreateCacheKey(TemplateDataSourceKey dataSource, int? languageId) {
            if (dataSource.DataSourceType == TemplateDataSourceType.Database)
                if (dataSource.DatabaseId.HasValue && languageId.HasValue)
                    return "TreeItem_" + dataSource.DatabaseId.Value.ToString() + "L" + languageId.Value.ToString();

            return string.Empty;
        }

        private string CreateCacheKey(int treeItemId, int languageId) {
            return "TreeItem_" + treeItemId.ToString() + "L" + languageId.ToString();
        }

        /// <summary>
        /// Returns items keyed by tree item id. Cached items are taken directly; the rest are
        /// fetched in one database call and grouped by TIT_TreeItemId. Tree items with no rows, no
        /// path item or no template id are absent from the result. Each id should appear once in
        /// items, because a repeated cached id makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<int, TemplateDataItem> GetControlsValues(IEnumerable<TreeItem> items, int languageId, IHttpContext httpContext, bool ignoreCache = false) {
            var items2Query = new List<int>();
            var templateDataItems = new Dictionary<int, TemplateDataItem>();
            foreach (var ti in items)
            {
                var tiId = ti.TreeItemId;
                var cacheKey = this.CreateCacheKey(tiId, languageId);
                if (!ignoreCache && !string.IsNullOrEmpty(cacheKey) && !ApplicationConfiguration.Current.IsBackend)
                {
                    var item = this.dataItemsCache.GetByKey(cacheKey);
                    if (item != null)
                    {
                        templateDataItems.Add(tiId, item);
                        continue;
                    }
                }

                items2Query.Add(tiId);
            }

            if (items2Query.Count > 0)
            {
                DataTable tmpRows = null;
                tmpRows = UniformDatabaseAccess<CmsDAL>.Instance.TreeItems_Controls_Get(items2Query, languageId);

                foreach (var item in tmpRows.AsEnumerable()
                    .GroupBy(dr => Convert.ToInt32(dr["TIT_TreeItemId"]))
                    .Select(key =>  {
                        var ti = PagesManager.Instance.GetPathItem(key.Key);
                        // Folders use FolderTemplateId and pages use TemplateId; an item with
                        // neither gets no data item.
                        if (ti != null && (ti.IsFolder ? ti.FolderTemplateId : ti.TemplateId).HasValue) {
                            var tmpTemplateDataItem = this.GetTemplateDataItemFromDataTable(key, ti, languageId, TemplateDataSourceKey.CreateDatabase(ti.TreeItemId), httpContext);
                            return tmpTemplateDataItem;
                        }
                        return null;
                    })
                    .Where(tdi => tdi != null))
                {
                    // If an id is already in the result, the first item is kept.
                    if (!templateDataItems.ContainsKey(item.DataSource.DatabaseId.Value))
                    {
                        templateDataItems.Add(item.DataSource.DatabaseId.Value, item);
                    }
                }
            }

            return templateDataItems;
        }

        /// <summary>
        /// Builds the data item for one tree item from its rows. Rows whose TIT_ControlId is not a
        /// control of the item's template are dropped, and the rest become typed values keyed by
        /// control id. Title, description, meta and keywords come from the item's meta for
        /// languageId, else the user's language, else the default language; without meta they are
        /// empty strings. Returns null when ti or rows is null or the item has no template.
        /// </summary>
        private TemplateDataItem GetTemplateDataItemFromDataTable(IEnumerable<DataRow> rows, TreeItem ti, int? languageId, TemplateDataSourceKey dataSource, IHttpContext httpContext) {
            TemplateDataItem ret = null;
            if (ti != null && rows != null) {
                var templateId = ti.IsFolder ? ti.FolderTemplateId : ti.TemplateId;
                if (templateId.HasValue) {
                    var template = TemplatesManager.Instance.GetTemplate(templateId.Value);
                    var pathAndMetaInfo = ti.GetMeta(languageId ?? httpContext.UserLanguageId ?? Languages.Instance.GetDefaultLanguageId(httpContext));

                    var controlValues = rows
                        .Where(row => template.Controls.Values.Any(c => c.ControlName == row["TIT_ControlId"].ToString()))  // filter rows, which have control bound to template 
                        .Select(row => GetTemplateControlValueFromDataRow(row, template, languageId))
                        .ToDictionary(item => item.Key, item => item.Value);
                    if (pathAndMetaInfo != null)
                        ret = new TemplateDataItem(dataSource, template, controlValues, pathAndMetaInfo.Description, pathAndMetaInfo.Meta, pathAndMetaInfo.Title, pathAndMetaInfo.Keywords);
                    else
                        ret = new TemplateDataItem(dataSource, template, controlValues, string.Empty, string.Empty, string.Empty, string.Empty);

                    // Only a Database source with a language and at least one control value is
                    // cached, and never in the backend; the persistent copy is refreshed only when
                    // FillPersistentCache has already created its key.
                    string cacheKey = CreateCacheKey(dataSource, languageId);
                    if (!string.IsNullOrEmpty(cacheKey) && ret.ControlValues.Count > 0 && !ApplicationConfiguration.Current.IsBackend) {
                        this.dataItemsCache.SetByKey(cacheKey, ret);
                        var key = new KeyValuePair<int, int>(dataSource.DatabaseId.Value, languageId.Value);
                        if(persistentCache.ContainsKey(key)) persistentCache[key] = ret;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// For a Database source with a language, returns the cached item unless the cache is
        /// bypassed; otherwise it reads the rows, passing DatabaseId2 and the optional transaction,
        /// and builds the item. It returns null when the tree item or its template is missing. A
        /// Temporary source is built from stored preview data. Any other case returns null.
        /// </summary>
        public TemplateDataItem GetControlsValues(TemplateDataSourceKey dataSource, int? languageId, IHttpContext httpContext, bool ignoreCache = false, SqlTransactionContainer transaction = null) {
            if (dataSource.DataSourceType == TemplateDataSourceType.Database && languageId != null) {
                string cacheKey = CreateCacheKey(dataSource, languageId);
                if (!ignoreCache && !string.IsNullOrEmpty(cacheKey) && !ApplicationConfiguration.Current.IsBackend) {
                    var item = this.dataItemsCache.GetByKey(cacheKey);
                    if (item != null) return item;
                }

                TemplateDataItem ret = null;
                int treeItemId = dataSource.DatabaseId.Value;
                var ti = PagesManager.Instance.GetPathItem(treeItemId);
                try {
                    var rows = UniformDatabaseAccess<CmsDAL>.Instance.TreeItems_Controls_Get(treeItemId, dataSource.DatabaseId2, languageId.Value, transaction);

                    if (ti != null && rows != null) {
                        if ((ti.IsFolder ? ti.FolderTemplateId : ti.TemplateId).HasValue) {
                            ret = GetTemplateDataItemFromDataTable(rows.AsEnumerable(), ti, languageId, dataSource, httpContext);
                            return ret;
                        }
                    }
                } catch (Exception ex) {
                    // A failed read is logged, and the persistentCache copy for this item and
                    // language is returned instead, or null if there is none.
                    ApplicationContext.Current.AuditManager.LogException(ex, this, dataSource.DatabaseId ?? 0, string.Empty);
                    if (ret == null) {
                        persistentCache.TryGetValue(new KeyValuePair<int, int>(dataSource.DatabaseId.Value, languageId.Value), out ret);
                    }

                    return ret;
                }
            } else if (dataSource.DataSourceType == TemplateDataSourceType.Temporary) {
                // Same lock as SaveTemporary and UpdatePendingData.
                lock (this) {
                    var td = GetTemplateData(dataSource.TemporaryGuid.Value);
                    if (td != null) {
                        TemplateLanguage tl = null;
                        // Without a language, the first stored language is used; First throws if
                        // the preview holds no languages.
                        if (languageId != null) {
                            // A language missing from the preview falls back to the database
                            // values of InstanceId; with no instance, tl stays null and the method
                            // returns null.
                            if (!td.Languages.TryGetValue(languageId.Value, out tl)) {
                                if (td.InstanceId != null) return GetControlsValues(TemplateDataSourceKey.CreateDatabase(td.InstanceId.Value), languageId.Value, httpContext);
                            }
                        } else tl = td.Languages.First().Value;

                        if (tl != null) {
                            var template = TemplatesManager.Instance.GetTemplate(td.TemplateId);
                            var cv = tl
                                .Controls
                                .Values
                                .Where(item => template.Controls.Values.Any(c => c.ControlName == item.ControlId)) // filter rows, which have control bound to template 
                                .Select(row => GetTemplateControlValue(row.ControlId, template, row.Value))
                                .ToDictionary(item => item.Key, item => item.Value);

                            // Built without the title and meta values that the database path adds.
                            return new TemplateDataItem(dataSource, template, cv);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads one TIT_ row into a raw value, using language 0 when none is given and the
        /// defaults passed to GetValueOrDefault, then wraps it by control type.
        /// </summary>
        private KeyValuePair<string, TemplateControlValue> GetTemplateControlValueFromDataRow(DataRow row, Template template, int? languageId) {
            var tmpItem = new TemplateControlValue(
                    row["TIT_ControlId"].ToString(),
                    languageId ?? 0,
                    row["TIT_Value"].GetValueOrDefault(string.Empty),
                    row["TIT_Date"].GetValueOrDefault<DateTime?>(),
                    row["TIT_Ident"].GetValueOrDefault<int?>(),
                    row["TIT_State"].GetValueOrDefault<bool?>(),
                    row["TIT_Meta"].GetValueOrDefault(string.Empty),
                    row["TIT_Text"].GetValueOrDefault(string.Empty)
                );
            return GetTemplateControlValue(row["TIT_ControlId"].ToString(), template, tmpItem);
        }

        /// <summary>
        /// Wraps the raw value in the control class that matches the template's ControlType; any
        /// other type returns the value unwrapped. controlId is expected to be a control of
        /// template, and both callers filter to such controls first.
        /// </summary>
        private KeyValuePair<string, TemplateControlValue> GetTemplateControlValue(string controlId, Template template, TemplateControlValue tcv) {
            switch (template.Controls[controlId].ControlType) {
                case ControlType.Literal: return new KeyValuePair<string, TemplateControlValue>(controlId, new Controls.Literal(template.Controls[controlId], tcv));
                case ControlType.Text: return new KeyValuePair<string, TemplateControlValue>(controlId, new Controls.Text(template.Controls[controlId], tcv));
                case ControlType.Image: return new KeyValuePair<string, TemplateControlValue>(controlId, new Controls.Image(template.Controls[controlId], (ITemplateControlValue)tcv));
                case ControlType.Checkbox: return new KeyValuePair<string, TemplateControlValue>(controlId, new Controls.Checkbox(template.Controls[controlId], tcv));
                case ControlType.DateTimePicker: return new KeyValuePair<string, TemplateControlValue>(controlId, new Controls.DateTimePicker(template.Controls[controlId], tcv));
                case ControlType.NummericValue: return new KeyValuePair<string, TemplateControlValue>(controlId, new Controls.NummericValue(template.Controls[controlId], tcv));
                case ControlType.ColorPicker: return new KeyValuePair<string, TemplateControlValue>(controlId, new Controls.ColorPicker(template.Controls[controlId], tcv));
                case ControlType.Link: return new KeyValuePair<string, TemplateControlValue>(controlId, new Controls.Link(template.Controls[controlId], tcv));
                case ControlType.DocumentTemplateSelector: return new KeyValuePair<string, TemplateControlValue>(controlId, new Controls.DocumentTemplate(template.Controls[controlId], tcv));
                case ControlType.SitemapList: return new KeyValuePair<string, TemplateControlValue>(controlId, new Controls.SitemapList(template.Controls[controlId], tcv));
                case ControlType.MediaPlayer: return new KeyValuePair<string, TemplateControlValue>(controlId, new Controls.MediaPlayer(template.Controls[controlId], tcv));
                default: return new KeyValuePair<string, TemplateControlValue>(controlId, tcv);
            }
        }

        /// <summary>
        /// Returns raw control values keyed by control id for each requested language found in the
        /// preview; requested languages that are absent are left out. Returns null when no preview
        /// data exists.
        /// </summary>
        [Obsolete]
        public Dictionary<int, Dictionary<string, TemplateControlValue>> GetTemporaryLanguagesControlsValues(Guid instanceGuid, int[] languageIDs) {
            lock (this) {
                var td = GetTemplateData(instanceGuid);
                if (td != null) {
                    return td.Languages.Values.Where(item => languageIDs.Contains(item.LanguageId)).ToDictionary(
                        item => item.LanguageId,
                        item => item.Controls.Values.ToDictionary(
                                subItem => subItem.ControlId,
                                subItem => subItem.Value
                        )
                    );
                }
            }

            return null;
        }

        /// <summary>
        /// Creates empty preview data with one language and no controls; InstanceId is null unless
        /// the source has a DatabaseId.
        /// </summary>
        public TemplateData GenerateTemplate(TemplateDataSourceKey dataSource, int templateId, int languageId) {
            return new TemplateData() {
                InstanceId = dataSource.DatabaseId,
                TemplateId = templateId,
                Languages = new Dictionary<int, TemplateLanguage>() {
                    { languageId, new TemplateLanguage() { LanguageId = languageId, Controls = new Dictionary<string, ControlData>() } }
                }
            };
        }

        /// <summary>
        /// Checks dataCache first and then the preview table, decoding Base64 and deserializing; a
        /// missing row gives null, and only non-null results are cached.
        /// </summary>
        private TemplateData GetTemplateData(Guid temporaryGuid) {
            string cacheKey = "TemplateData." + temporaryGuid.ToString();
            var ret = this.dataCache.GetByKey(cacheKey);
            if (ret == null) {
                DataRow drPreview = UniformDatabaseAccess<WebDAL>.Instance.TemplatePreviews_Get(temporaryGuid);
                if (drPreview == null)
                    return null;

                string serializedData = drPreview["TPV_SerializedData"] as string;
                var bf = new BinaryFormatter();
                using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(serializedData))) {
                    ret = bf.Deserialize(ms) as TemplateData;
                }

                if (ret != null) {
                    this.dataCache.SetByKey(cacheKey, ret);
                }
            }
            return ret;
        }

        /// <summary>
        /// Records one control value in the preview data for the key's guid, creating the guid,
        /// preview data, language or control entry as needed. A key that is not already Temporary
        /// with a guid is regenerated with a new guid, so the caller must keep using this same key
        /// for reads and for UpdatePendingData. The change lives only in dictToUpdate until
        /// UpdatePendingData runs. Returns true whenever it completes.
        /// </summary>
        public bool SaveTemporary(TemplateDataSourceKey dataSource, int templateId, int languageId, string controlId, TemplateControlValue value) {
            TemplateData templateData = null;
            Template template;
            TemplateLanguage tmpLang;
            ControlData tmpControl;
            lock (this) {
                if (!dataSource.TemporaryGuid.HasValue || dataSource.DataSourceType != TemplateDataSourceType.Temporary)
                    dataSource.RegenerateTemporary(Guid.NewGuid());

                var guid = dataSource.TemporaryGuid.Value;
                // The first save for a guid starts from stored data if there is any, else from a
                // fresh template; later saves reuse the pending object.
                if (!this.dictToUpdate.TryGetValue(guid, out templateData))
                    this.dictToUpdate.Add(guid, templateData = GetTemplateData(guid) ?? GenerateTemplate(dataSource, templateId, languageId));
            }

            templateData.TemplateId = templateId;
            template = TemplatesManager.Instance.GetTemplate(templateId);
            if (!templateData.Languages.TryGetValue(languageId, out tmpLang)) {
                tmpLang = new TemplateLanguage() { LanguageId = languageId, Controls = new Dictionary<string, ControlData>() };
                templateData.Languages.Add(languageId, tmpLang);
            }

            if (!tmpLang.Controls.TryGetValue(controlId, out tmpControl)) {
                // The control's type comes from the template, so controlId has to be one of the
                // template's controls.
                tmpControl = new ControlData() { ControlId = controlId, Type = template.Controls[controlId].ControlType };
                tmpLang.Controls.Add(controlId, tmpControl);
            }

            tmpControl.Value = value;
            return true;
        }

        /// <summary>
        /// Writes the pending edits for the key's guid to the preview table and evicts its
        /// dataCache entry, so the next read reloads them. Does nothing without a guid or without
        /// pending edits.
        /// </summary>
        public void UpdatePendingData(TemplateDataSourceKey dataSourceKey) {
            if (!dataSourceKey.TemporaryGuid.HasValue)
                return;

            Guid guid = dataSourceKey.TemporaryGuid.Value;
            lock (this) {
                var bf = new BinaryFormatter();
                TemplateData td;
                if (this.dictToUpdate.TryGetValue(guid, out td)) {
                    this.dictToUpdate.Remove(guid);
                    string serializedData = null;
                    using (MemoryStream ms = new MemoryStream()) {
                        bf.Serialize(ms, td);
                        // The stream is rewound so its serialized bytes can be copied out for
                        // Base64 encoding.
                        ms.Position = 0;
                        byte[] buffer = new byte[ms.Length];
                        ms.Read(buffer, 0, buffer.Length);
                        serializedData = Convert.ToBase64String(buffer);
                    }
                    UniformDatabaseAccess<WebDAL>.Instance.TemplatePreviews_AddOrUpdate(guid, serializedData);
                    var cacheKey = "TemplateData." + guid.ToString();
                    this.dataCache.RemoveByKey(cacheKey);
                }
            }
        }

        /// <summary>
        /// Rebuilds persistentCache for the given tree items. It is cleared first, then filled with
        /// the item for each distinct id and each used language, null results included; a null list
        /// leaves it untouched. Loading goes through GetControlsValues, so items already cached are
        /// reused.
        /// </summary>
        internal void FillPersistentCache(IEnumerable<int> treeItems, IHttpContext httpContext) {
            if (treeItems != null) {
                TemplatesDataAccess.persistentCache.Clear();
                foreach (var tiId in treeItems.Distinct()) {
                    var ti = PagesManager.Instance.GetPathItem(tiId);
                    if (ti != null) {
                        foreach (var lng in ti.GetUsedLanguages(false)) {
                            var tdi = this.GetControlsValues(TemplateDataSourceKey.CreateDatabase(ti.TreeItemId), lng.LanguageId, httpContext);
                            TemplatesDataAccess.persistentCache.Add(new KeyValuePair<int, int>(ti.TreeItemId, lng.LanguageId), tdi);
                        }
                    }
                }
            }            
        }
        
        /// <summary>
        /// IAuditable members; ItemID_Name labels the id that this class passes to LogException,
        /// which is a tree item id.
        /// </summary>
        public string AuditSourceName { get { return "TemplatesDataAccess"; } }

        public string ItemID_Name { get { return "TreeItemId"; } }

        public string ItemName_Description { get { return string.Empty; } }
    }
}
