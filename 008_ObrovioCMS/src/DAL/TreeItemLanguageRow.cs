/*
 * Flattens one tree item's data for a single language into a row of plain properties. The
 * constructor reads the item's path and meta info for that language, plus the language's short and
 * full name, and copies them into the properties. The string constants hold column names.
 * GetDataRowValue reads a typed value from a DataRow and returns the type's default when the
 * column is absent or null.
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
    internal class TreeItemLanguageRow
    {
        internal const string TIT_TreeItemLanguageId = "TIT_TreeItemLanguageId";
        internal const string TIT_TreeItemId = "TIT_TreeItemId";
        internal const string LNG_LanguageId = "LNG_LanguageId";
        internal const string TIT_Path = "TIT_Path";
        internal const string TIT_Description = "TIT_Description";
        internal const string TIT_Meta = "TIT_Meta";
        internal const string TIT_Keywords = "TIT_Keywords";
        internal const string TIT_Title = "TIT_Title";
        internal const string LNG_ShortName = "LNG_ShortName";
        internal const string LNG_Name = "LNG_Name";

        /// <summary>
        /// Returns default(T) (0, false or null) when the row's table lacks the column or the cell
        /// is DBNull. For int, short, byte and long the value goes through Convert first, so a
        /// stored decimal 5 becomes a boxed int 5 that the cast can unbox. An out-of-range value,
        /// such as 300 for byte, makes Convert throw OverflowException. Any other T, nullable types
        /// included, gets a direct unboxing cast, so the stored type must match exactly.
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

        internal TreeItemLanguageRow(TreeItem ti, int languageId)
        {
            PathAndMetaInfo metaInfo = ti.GetMeta(languageId);
            Language language = Obrovio.Common.Singleton<Languages>.Instance[languageId];
            // The constructor has no id for the language row itself, so it starts at 0.
            TreeItemLanguageId = 0;
            TreeItemId = ti.TreeItemId;
            LanguageId = languageId;
            Path = ti.GetPath(languageId);
            Description = metaInfo.Description;
            Meta = metaInfo.Meta;
            Keywords = metaInfo.Keywords;
            Title = metaInfo.Title;
            LanguageShortName = language.ShortName;
            LanguageName = language.Name;
            // IsEnabled follows the meta info's Published flag for this language, not a separate
            // setting.
            IsEnabled = metaInfo.Published;
            IsFolder = ti.IsFolder;
        }

        public int TreeItemLanguageId { get; private set; }

        public int TreeItemId { get; private set; }

        public int LanguageId { get; private set; }

        public string Path { get; set; }

        public string Description { get; set; }

        public string Meta { get; set; }

        public string Keywords { get; set; }

        public string Title { get; set; }

        public string LanguageShortName { get; private set; }

        public string LanguageName { get; private set; }

        public bool IsEnabled { get; private set; }

        public bool IsFolder { get; private set; }
    }
}
