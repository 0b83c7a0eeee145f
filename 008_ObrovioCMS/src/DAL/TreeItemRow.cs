/*
 * Holds one tree item's data as flat properties, filled either from a DataRow or from an in-memory
 * TreeItem for one language. The DataRow constructor reads every column through GetDataRowValue,
 * so an absent or null column leaves its property at the default. The TreeItem constructor copies
 * the item's fields but leaves the history, user and client properties, Icon and DisplayOptions at
 * their defaults. Visibility is derived: IsVisible needs both the stored flag and the current time
 * falling inside the ValidFrom to ValidTo window.
 */
using System;
using System.IO;
using System.Linq;
using System.Data;
using System.Runtime.CompilerServices;
using Obrovio.Common;
using Obrovio.CMS;
using Obrovio.CMS.Pages;
using Obrovio.CMS.Pages.TreeItems;

namespace Obrovio.CMS.DAL
{
    internal class TreeItemRow
    {
        internal const string TIT_TreeItemId = "TIT_TreeItemId";
        internal const string TIT_DefaultItemId = "TIT_DefaultItemId";
        internal const string TIT_IsVisible = "TIT_IsVisible";
        internal const string TIT_IsRequireSSL = "TIT_IsRequireSSL";
        internal const string TIT_TemplateId = "TIT_TemplateId";
        internal const string TIT_FolderTemplateId = "TIT_FolderTemplateId";
        /// <summary>
        /// Unlike the other names, this one and TIT_Languages carry no TIT_ prefix, so the row must
        /// expose columns named exactly DateModified and Languages.
        /// </summary>
        internal const string TIT_DateModified = "DateModified";
        internal const string TIT_DateCreated = "TIT_DateCreated";
        internal const string TIT_Languages = "Languages";
        internal const string TIT_ParentItemId = "TIT_ParentItemId";
        internal const string TIT_Path = "TIT_Path";
        internal const string TIT_Icon = "TIT_Icon";
        internal const string TIT_ItemType = "TIT_ItemType";
        internal const string TIT_TypeName = "TIT_TypeName";
        internal const string TIT_BlockUserEdit = "TIT_BlockUserEdit";
        internal const string TIT_DisplayOptions = "TIT_DisplayOptions";
        internal const string TIT_BindedId = "TIT_BindedId";
        internal const string TIT_ValidFrom = "TIT_ValidFrom";
        internal const string TIT_ValidTo = "TIT_ValidTo";
        internal const string WKF_WorkflowId = "WKF_WorkflowId";
        internal const string TIT_Name = "TIT_Name";
        internal const string TIT_ComponentName = "TIT_ComponentName";
        internal const string TIH_TreeItemHistoryId = "TIH_TreeItemHistoryId";
        internal const string TIH_PublishedTreeItemHistoryId = "TIH_PublishedTreeItemHistoryId";
        internal const string TIH_Created = "TIH_Created";
        internal const string TIH_ClientIp = "TIH_ClientIp";
        internal const string USR_UserId = "USR_UserId";
        internal const string USR_Login = "USR_Login";

        /// <summary>
        /// Same rules as the reader in TreeItemLanguageRow. An absent column or DBNull gives
        /// default(T). For int, short, byte and long the value goes through Convert, which throws
        /// OverflowException when out of range. Any other T, nullable ones included, gets a direct
        /// unboxing cast whose type must match the stored value exactly.
        /// </summary>
        internal T GetDataRowValue<T>(DataRow dr, string columnName)
        {
            if ((dr.Table == null || dr.Table.Columns.Contains(columnName)) && !dr.IsNull(columnName))
            {
                object result = dr[columnName];
                if (result != null)
                {
                    if (typeof(T) == typeof(int))
                    {
                        result = Convert.ToInt32(result);
                        return (T)result;
                    }
                    if (typeof(T) == typeof(short))
                    {
                        result = Convert.ToInt16(result);
                        return (T)result;
                    }
                    if (typeof(T) == typeof(byte))
                    {
                        result = Convert.ToByte(result);
                        return (T)result;
                    }
                    if (typeof(T) == typeof(long))
                    {
                        result = Convert.ToInt64(result);
                        return (T)result;
                    }
                    return (T)dr[columnName];
                }
            }
            return default(T);
        }

        internal TreeItemRow(DataRow dr)
        {
            TreeItemId = GetDataRowValue<int>(dr, TIT_TreeItemId);
            // Nullable targets let a DBNull cell come through as null instead of 0.
            DefaultItemId = GetDataRowValue<int?>(dr, TIT_DefaultItemId);
            ParentItemId = GetDataRowValue<int?>(dr, TIT_ParentItemId);
            // The item type is read as a byte and cast to the enum, so a missing or null column
            // yields the enum's zero value.
            ItemType = (TreeItemType)GetDataRowValue<byte>(dr, TIT_ItemType);
            TypeName = GetDataRowValue<string>(dr, TIT_TypeName);
            BlockUserEdit = GetDataRowValue<bool>(dr, TIT_BlockUserEdit);
            BindedId = GetDataRowValue<int?>(dr, TIT_BindedId);
            IsVisibleFlag = GetDataRowValue<bool>(dr, TIT_IsVisible);
            IsRequireSSL = GetDataRowValue<bool?>(dr, TIT_IsRequireSSL);
            TemplateId = GetDataRowValue<int?>(dr, TIT_TemplateId);
            FolderTemplateId = GetDataRowValue<int?>(dr, TIT_FolderTemplateId);
            // Non-nullable DateTime columns that are missing or null come back as
            // DateTime.MinValue.
            DateModified = GetDataRowValue<DateTime>(dr, TIT_DateModified);
            DateCreated = GetDataRowValue<DateTime>(dr, TIT_DateCreated);
            DisplayOptions = GetDataRowValue<string>(dr, TIT_DisplayOptions);
            LanguagesString = GetDataRowValue<string>(dr, TIT_Languages);
            Icon = GetDataRowValue<string>(dr, TIT_Icon);
            Path = GetDataRowValue<string>(dr, TIT_Path);
            ValidFrom = GetDataRowValue<DateTime?>(dr, TIT_ValidFrom);
            ValidTo = GetDataRowValue<DateTime?>(dr, TIT_ValidTo);
            WorkflowId = GetDataRowValue<int?>(dr, WKF_WorkflowId);
            Name = GetDataRowValue<string>(dr, TIT_Name);
            ComponentName = GetDataRowValue<string>(dr, TIT_ComponentName);
            // Only this constructor fills the history and user properties; rows built from a
            // TreeItem leave them at 0 or null.
            TreeItemHistoryId = GetDataRowValue<int>(dr, TIH_TreeItemHistoryId);
            PublishedTreeItemHistoryId = GetDataRowValue<int>(dr, TIH_PublishedTreeItemHistoryId);
            HistoryCreated = GetDataRowValue<DateTime>(dr, TIH_Created);
            UserId = GetDataRowValue<int>(dr, USR_UserId);
            Login = GetDataRowValue<string>(dr, USR_Login);
            ClientIp = GetDataRowValue<int>(dr, TIH_ClientIp);
        }

        internal TreeItemRow(TreeItem ti, int languageId)
        {
            TreeItemId = ti.TreeItemId;
            DefaultItemId = ti.DefaultItemId;
            // With no Parent, ParentItemId becomes null rather than 0.
            ParentItemId = ti.Parent != null ? ti.Parent.TreeItemId : (int?)null;
            ItemType = ti.ItemType;
            TypeName = ti.TypeName;
            BlockUserEdit = ti.BlockUserEdit;
            BindedId = ti.BindedId;
            IsVisibleFlag = ti.IsVisibleFlag;
            IsRequireSSL = ti.IsRequireSSL;
            TemplateId = ti.TemplateId;
            FolderTemplateId = ti.FolderTemplateId;
            DateCreated = ti.DateCreated;
            DateModified = ti.DateModified;
            // LanguagesString is set to an empty string rather than copied from the item.
            LanguagesString = string.Empty;
            // Path comes from GetPath, which falls back to another language when the requested one
            // has no meta.
            Path = GetPath(ti, languageId);
            ValidFrom = ti.ValidFrom;
            ValidTo = ti.ValidTo;
            WorkflowId = ti.WorkflowId;
            Name = ti.Name;
            ComponentName = ti.ComponentName;
        }

        /// <summary>
        /// When the item has meta for languageId, its path in that language is returned. Otherwise
        /// the first meta entry's path is used, tagged with that entry's language short name. For
        /// example, a lone entry with path 'about' in a language whose short name is 'de' gives
        /// 'about (de)', which shows the path is not in the requested language.
        /// </summary>
        private string GetPath(TreeItem ti, int languageId)
        {
            if (ti.ContainsMetaLanguage(languageId))
            {
                return ti.GetPath(languageId);
            }
            else
            {
                PathAndMetaInfo pathAndMeta = ti.GetMeta().FirstOrDefault();
                return string.Format("{0} ({1})", pathAndMeta.Path, Obrovio.Common.Singleton<Languages>.Instance[pathAndMeta.LanguageID].ShortName);
            }
        }

        internal int TreeItemId { get; private set; }

        internal int? DefaultItemId { get; private set; }

        internal int? ParentItemId { get; private set; }

        internal bool IsVisibleFlag { get; private set; }

        /// <summary>
        /// Combines the stored flag with the validity window, so an item flagged visible whose
        /// ValidTo has passed reports false.
        /// </summary>
        internal bool IsVisible { get { return IsVisibleFlag && IsValidNow; } }

        internal bool? IsRequireSSL { get; private set; }

        internal int? TemplateId { get; private set; }

        internal int? FolderTemplateId { get; private set; }

        internal DateTime DateModified { get; private set; }

        internal DateTime DateCreated { get; private set; }

        internal string LanguagesString { get; private set; }

        internal string Icon { get; private set; }

        internal TreeItemType ItemType { get; private set; }

        internal string TypeName { get; private set; }

        internal bool BlockUserEdit { get; private set; }

        internal int? BindedId { get; private set; }

        internal string DisplayOptions { get; private set; }

        /// <summary>
        /// Derived from ItemType; despite the nullable type it always has a value.
        /// </summary>
        internal bool? IsFolder { get { return ItemType == TreeItemType.Folder; } }

        /// <summary>
        /// Compares against local DateTime.Now on each read, so the result for the same row can
        /// change over time. A null bound is open, and both bounds are inclusive, so a ValidFrom
        /// equal to now counts as valid. Example: ValidFrom tomorrow gives false, while ValidFrom
        /// yesterday with ValidTo null gives true.
        /// </summary>
        public bool IsValidNow
        {
            get
            {
                if (ValidFrom != null && ValidFrom > DateTime.Now)
                {
                    return false;
                }

                if (ValidTo != null && ValidTo < DateTime.Now)
                {
                    return false;
                }

                return true;
            }
        }


        internal string Path { get; private set; }


        /// <summary>
        /// Neither constructor sets IconPath or ToolTip, so they stay null until the caller assigns
        /// them.
        /// </summary>
        internal string IconPath { get; set; }

        internal string ToolTip { get; set; }

        internal DateTime? ValidFrom { get; private set; }

        internal DateTime? ValidTo { get; private set; }

        internal int? WorkflowId { get; private set; }

        internal string Name { get; private set; }

        internal string ComponentName { get; private set; }


        internal int TreeItemHistoryId { get; private set; }

        internal int PublishedTreeItemHistoryId { get; private set; }

        internal DateTime HistoryCreated { get; private set; }

        internal int UserId { get; private set; }

        internal string Login { get; private set; }

        /// <summary>
        /// ClientIp is read as an int, so the column must hold a value that Convert.ToInt32
        /// accepts.
        /// </summary>
        internal int ClientIp { get; private set; }

    }
}
