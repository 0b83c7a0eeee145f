/*
 * Wraps the value array of one database row together with a column mapping that turns column names
 * into array positions. Every typed getter has an index form and a name form. The name form looks
 * up the position through ColumnMapping and delegates to the index form, which checks the range,
 * maps DBNull.Value and null to a null result, and otherwise converts with Convert or a cast. The
 * non-nullable value-type getters read .Value of the nullable result, so they throw
 * InvalidOperationException on a NULL column, while the string getters return null instead.
 */
using System;

namespace Obrovio.Common.DAL
{
    //Represents a database row with an alternative access using column name instead of index
    public class RowContainer<T_ColumnMapping> where T_ColumnMapping : ColumnMapping
    {
        /// <summary>
        /// Taken once from rowValues.Length; an array's length cannot change, so the range checks
        /// stay correct even though elements of RowValues can be replaced.
        /// </summary>
        private readonly int _rowCount;
        public readonly T_ColumnMapping ColumnMapping;
        public readonly object[] RowValues;

        public RowContainer(T_ColumnMapping t_ColumnMapping, object[] rowValues)
        {
            if (t_ColumnMapping == null) throw new ArgumentNullException("t_ColumnMapping");
            if (rowValues == null) throw new ArgumentNullException("rowValues");
            ColumnMapping = t_ColumnMapping;
            RowValues = rowValues;
            _rowCount = rowValues.Length;
        }

        public object this[int index]
        {
            get
            {
                // Valid indexes run from 0 to _rowCount - 1; for a row of 3 values, index 3 or -1
                // throws ArgumentOutOfRangeException.
                if (index >= _rowCount || index < 0) throw new ArgumentOutOfRangeException("index");
                if (RowValues[index] == DBNull.Value)
                    return null;
                return RowValues[index];
            }
        }

        public object this[String columnName]
        {
            get
            {
                // Unlike the int indexer, this has no range check of its own and returns
                // DBNull.Value unchanged, so a NULL column reads as DBNull.Value here;
                // IsNull(columnName) covers both null forms.
                return RowValues[ColumnMapping[columnName]];
            }
        }

        //Checks if column was returned from stored procedure
        public bool ContainsColumn(string columnName)
        {
            return ColumnMapping.Contains(columnName);
        }

        //Test for IS NULL
        public bool IsNull(string columnName)
        {
            // No range check beyond the array's own, so a position past the end throws
            // IndexOutOfRangeException rather than ArgumentOutOfRangeException.
            int index = ColumnMapping[columnName];
            return RowValues[index] == DBNull.Value || RowValues[index] == null;
        }

        //Test for IS NULL
        public bool IsNull(int index)
        {
            if (index >= _rowCount || index < 0) throw new ArgumentOutOfRangeException("index");

            return RowValues[index] == DBNull.Value || RowValues[index] == null;
        }

        public byte GetByte(int index)
        {
            // Throws InvalidOperationException when the column is NULL, because .Value is read
            // from an empty nullable; GetByteNull returns null instead.
            return GetByteNull(index).Value;
        }
        public byte? GetByteNull(int index)
        {
            if (index >= _rowCount || index < 0) throw new ArgumentOutOfRangeException("index");

            if (RowValues[index] == DBNull.Value || RowValues[index] == null)
                return null;
            // Convert.ToByte accepts other numeric types and numeric strings; a stored Int32 of
            // 200 gives 200, while 300 or -1 throws OverflowException.
            return Convert.ToByte(RowValues[index]);
        }

        public byte GetByte(string columnName)
        {
            return GetByteNull(ColumnMapping[columnName]).Value;
        }
        public byte? GetByteNull(string columnName)
        {
            return GetByteNull(ColumnMapping[columnName]);
        }

        public bool GetBoolean(int index)
        {
            return GetBooleanNull(index).Value;
        }
        public bool? GetBooleanNull(int index)
        {
            if (index >= _rowCount || index < 0) throw new ArgumentOutOfRangeException("index");

            if (RowValues[index] == DBNull.Value || RowValues[index] == null)
                return null;
            // Convert.ToBoolean maps any nonzero number to true and parses the strings "True" and
            // "False"; other strings throw FormatException.
            return Convert.ToBoolean(RowValues[index]);
        }

        public bool GetBoolean(string columnName)
        {
            // Goes through GetBooleanNull(columnName), which resolves the position first, so the
            // result matches the index form.
            return GetBooleanNull(columnName).Value;
        }
        public bool? GetBooleanNull(string columnName)
        {
            return GetBooleanNull(ColumnMapping[columnName]);
        }

        public Int16 GetInt16(int index)
        {
            return GetInt16Null(index).Value;
        }
        public Int16? GetInt16Null(int index)
        {
            if (index >= _rowCount || index < 0) throw new ArgumentOutOfRangeException("index");

            if (RowValues[index] == DBNull.Value || RowValues[index] == null)
                return null;
            // Values outside -32768 to 32767 throw OverflowException; for example, an Int32 of
            // 40000 cannot be read here.
            return Convert.ToInt16(RowValues[index]);
        }

        public Int16 GetInt16(string columnName)
        {
            return GetInt16Null(ColumnMapping[columnName]).Value;
        }
        public Int16? GetInt16Null(string columnName)
        {
            return GetInt16Null(ColumnMapping[columnName]);
        }

        public Int32 GetInt32(int index)
        {
            return GetInt32Null(index).Value;
        }
        public Int32? GetInt32Null(int index)
        {
            if (index >= _rowCount || index < 0) throw new ArgumentOutOfRangeException("index");

            if (RowValues[index] == DBNull.Value || RowValues[index] == null)
                return null;
            // Fractional values are rounded to the nearest integer, ties to even: a decimal 2.5
            // reads as 2 and 3.5 reads as 4.
            return Convert.ToInt32(RowValues[index]);
        }

        public Int32 GetInt32(string columnName)
        {
            return GetInt32Null(ColumnMapping[columnName]).Value;
        }
        public Int32? GetInt32Null(string columnName)
        {
            return GetInt32Null(ColumnMapping[columnName]);
        }

        public Int64 GetInt64(int index)
        {
            return GetInt64Null(index).Value;
        }
        public Int64? GetInt64Null(int index)
        {
            if (index >= _rowCount || index < 0) throw new ArgumentOutOfRangeException("index");

            if (RowValues[index] == DBNull.Value || RowValues[index] == null)
                return null;
            return Convert.ToInt64(RowValues[index]);
        }

        public Int64 GetInt64(string columnName)
        {
            return GetInt64Null(ColumnMapping[columnName]).Value;
        }
        public Int64? GetInt64Null(string columnName)
        {
            return GetInt64Null(ColumnMapping[columnName]);
        }

        public Guid GetGuid(int index)
        {
            return GetGuidNull(index).Value;
        }
        public Guid? GetGuidNull(int index)
        {
            if (index >= _rowCount || index < 0) throw new ArgumentOutOfRangeException("index");

            if (RowValues[index] == DBNull.Value || RowValues[index] == null)
                return null;
            // An unboxing cast rather than Convert, so the stored value must already be a Guid; a
            // string or byte array throws InvalidCastException.
            return (Guid)RowValues[index];
        }

        public Guid GetGuid(string columnName)
        {
            return GetGuidNull(ColumnMapping[columnName]).Value;
        }
        public Guid? GetGuidNull(string columnName)
        {
            return GetGuidNull(ColumnMapping[columnName]);
        }

        public Single GetSingle(int index)
        {
            return GetSingleNull(index).Value;
        }
        public Single? GetSingleNull(int index)
        {
            if (index >= _rowCount || index < 0) throw new ArgumentOutOfRangeException("index");

            if (RowValues[index] == DBNull.Value || RowValues[index] == null)
                return null;
            // Converting a double to Single may lose precision, and doubles beyond Single's range
            // become infinity rather than throwing.
            return Convert.ToSingle(RowValues[index]);
        }
        public Single GetSingle(string columnName)
        {
            return GetSingleNull(ColumnMapping[columnName]).Value;
        }
        public Single? GetSingleNull(string columnName)
        {
            return GetSingleNull(ColumnMapping[columnName]);
        }

        public Double GetDouble(int index)
        {
            return GetDoubleNull(index).Value;
        }
        public Double? GetDoubleNull(int index)
        {
            if (index >= _rowCount || index < 0) throw new ArgumentOutOfRangeException("index");

            if (RowValues[index] == DBNull.Value || RowValues[index] == null)
                return null;
            return Convert.ToDouble(RowValues[index]);
        }

        public Double GetDouble(string columnName)
        {
            return GetDoubleNull(ColumnMapping[columnName]).Value;
        }
        public Double? GetDoubleNull(string columnName)
        {
            return GetDoubleNull(ColumnMapping[columnName]);
        }

        public Decimal GetDecimal(int index)
        {
            return GetDecimalNull(index).Value;
        }
        public Decimal? GetDecimalNull(int index)
        {
            if (index >= _rowCount || index < 0) throw new ArgumentOutOfRangeException("index");

            if (RowValues[index] == DBNull.Value || RowValues[index] == null)
                return null;
            // Convert.ToDecimal throws OverflowException for doubles beyond decimal's range and
            // for NaN or infinity.
            return Convert.ToDecimal(RowValues[index]);
        }

        public Decimal GetDecimal(string columnName)
        {
            return GetDecimalNull(ColumnMapping[columnName]).Value;
        }
        public Decimal? GetDecimalNull(string columnName)
        {
            return GetDecimalNull(ColumnMapping[columnName]);
        }

        public DateTime GetDateTime(int index)
        {
            return GetDateTimeNull(index).Value;
        }
        public DateTime? GetDateTimeNull(int index)
        {
            if (index >= _rowCount || index < 0) throw new ArgumentOutOfRangeException("index");
            if (RowValues[index] == DBNull.Value || RowValues[index] == null)
                return null;
            // A string value is parsed with the current culture, so the same text can read
            // differently under other culture settings.
            return Convert.ToDateTime(RowValues[index]);
        }
        public DateTime GetDateTime(string columnName)
        {
            return GetDateTimeNull(ColumnMapping[columnName]).Value;
        }
        public DateTime? GetDateTimeNull(string columnName)
        {
            return GetDateTimeNull(ColumnMapping[columnName]);
        }

        public string GetString(int index)
        {
            // Unlike the value-type getters, a NULL column returns null here instead of throwing,
            // so GetString and GetStringNull behave the same.
            return GetStringNull(index);
        }
        public String GetStringNull(int index)
        {
            if (index >= _rowCount || index < 0) throw new ArgumentOutOfRangeException("index");
            if (RowValues[index] == DBNull.Value || RowValues[index] == null)
                return null;
            // Convert.ToString formats non-string values with the current culture; for example, a
            // decimal 1.5 may become "1,5".
            return Convert.ToString(RowValues[index]);
        }
        public string GetString(string columnName)
        {
            return GetStringNull(ColumnMapping[columnName]);
        }
        public String GetStringNull(string columnName)
        {
            return GetStringNull(ColumnMapping[columnName]);
        }
    }
}
