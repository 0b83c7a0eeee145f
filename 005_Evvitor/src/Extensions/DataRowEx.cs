/*
 * Treats a missing DataRow column like a DB null; checking Contains first keeps IsNull from
 * throwing on absent columns.
 */
using System.Data;

namespace Evvitor.Extensions
{
    public static class DataRowEx
    {
        public static bool IsNullOrDoesntExist(this DataRow dataRow, string columnName)
        {
            return !dataRow.Table.Columns.Contains(columnName) || dataRow.IsNull(columnName);
        }
    }
}
