/*
 * Turns a sequence of T_Data objects into the stream of SqlDataRecord rows that a Structured
 * (table-valued) SQL parameter consumes. A derived class supplies the column list and, for each
 * item, the row values in the same order. The constructor builds one SqlDataRecord from that
 * column metadata, and GetSqlParameter passes the reader itself as the parameter value. The reader
 * is its own enumerator: each MoveNext pulls the next item and overwrites that single record.
 */
using Microsoft.Data.SqlClient;
using Microsoft.Data.SqlClient.Server;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace Obrovio.Common.DAL
{
    /// <summary>
    /// Mapping info for Structured data
    /// </summary>
    public class StructuredDataColumn
    {
        public string ColumnName { get; set; }
        public SqlDbType SqlDataType { get; set; }
        /// <summary>
        /// Required for Binary, Char, NChar and VarBinary, optional for NVarChar and VarChar, and
        /// not read for any other type.
        /// </summary>
        public long? MaxLength { get; set; }
        public bool AllowDBNull { get; set; }
        /// <summary>Mark this column as Primary key. 
        /// Sql requires Primary key in Structured data mapping. 
        /// Set this to True if this is a primary key and False otherwise</summary>
        /// <remarks>Sql requires Primary key in Structured data mapping</remarks>
        public bool IsPrimaryKey { get; set; }


        public override string ToString()
        {
            return string.Format("{0} ({1})", ColumnName, SqlDataType);
        }

    }

    /// <summary>
    /// Base class for strongly typed SqlDataReader in Sql Structured User Defined Type format. 
    /// </summary>
    /// <typeparam name="T_Data">Type for the data record</typeparam>    
    /// <remarks>http://msdn.microsoft.com/en-us/library/bb675163.aspx
    /// http://msdn.microsoft.com/en-us/library/bb522526.aspx</remarks>
    public abstract class StructuredDataReader<T_Data> : IDisposable, IEnumerable<SqlDataRecord>, IEnumerator<SqlDataRecord>
    {
        private bool disposedValue = false;
        private IEnumerable<T_Data> records;
        private IEnumerator<T_Data> recordsEnumerator;

        /// <summary>Creates an instance of StructuredDataReader</summary>
        /// <param name="udttName">UDTT name in database (see TypeName of http://msdn.microsoft.com/en-us/library/system.data.sqlclient.sqlparameter.aspx</param>
        /// <remarks>It's recommended that the new UDTT type has same name of the DataType to be mapped followed by 'UDTT' suffix</remarks>
        /// <param name="data">Data to be exported in Structured format</param>
        protected StructuredDataReader(string udttName, IEnumerable<T_Data> data)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (string.IsNullOrEmpty(udttName)) throw new ArgumentNullException("udttName");
            TypeName = udttName;
            records = data;
            // DataColumns calls the abstract GetDataColumns while the base constructor runs,
            // before any derived constructor body, so the override must not depend on fields that
            // the derived constructor sets.
            sqlRecord = new SqlDataRecord(DataColumns.Select(dc => GetSqlMetaFromStructuredDataColumn(dc)).ToArray());
            recordsEnumerator = records.GetEnumerator();
        }


        private SqlDataRecord sqlRecord;
        private StructuredDataColumn[] _dataColumns;

        public StructuredDataColumn[] DataColumns
        {
            get
            {
                // Built once and cached, so GetDataColumns runs a single time per instance, during
                // construction.
                if (_dataColumns == null)
                {
                    _dataColumns = GetDataColumns().ToArray();
                }
                return _dataColumns;
            }
        }
        
        public IEnumerable<T_Data> Data
        {
            get { return records; }
        }
        protected abstract IEnumerable<StructuredDataColumn> GetDataColumns();

        /// <summary>
        /// Must return one value per column, in DataColumns order, for each item.
        /// </summary>
        protected abstract IEnumerable<object> GetRowValues(T_Data row);

        public string TypeName { get; private set; }

        private SqlMetaData GetSqlMetaFromStructuredDataColumn(StructuredDataColumn column)
        {
            switch (column.SqlDataType)
            {
                case SqlDbType.BigInt:
                case SqlDbType.Int:
                case SqlDbType.UniqueIdentifier:
                case SqlDbType.SmallInt:
                case SqlDbType.TinyInt:
                    // Integer and uniqueidentifier columns marked IsPrimaryKey get metadata with
                    // no server default, isUniqueKey true, unspecified sort order and ordinal -1;
                    // other types do not read IsPrimaryKey.
                    if (column.IsPrimaryKey)
                        return new SqlMetaData(column.ColumnName, column.SqlDataType, false, true, Microsoft.Data.SqlClient.SortOrder.Unspecified, -1);
                    else
                        return new SqlMetaData(column.ColumnName, column.SqlDataType);
                case SqlDbType.Bit:
                case SqlDbType.DateTime:
                case SqlDbType.Image:
                case SqlDbType.Money:
                case SqlDbType.NText:
                case SqlDbType.SmallDateTime:
                case SqlDbType.SmallMoney:
                case SqlDbType.Text:
                case SqlDbType.Variant:
                case SqlDbType.Date:
                case SqlDbType.Time:
                case SqlDbType.DateTime2:
                case SqlDbType.DateTimeOffset:
                    return new SqlMetaData(column.ColumnName, column.SqlDataType);
                case SqlDbType.Binary:
                case SqlDbType.Char:
                case SqlDbType.NChar:
                case SqlDbType.VarBinary:
                    // MaxLength must be set for these types; a null value throws
                    // InvalidOperationException from .Value.
                    return new SqlMetaData(column.ColumnName, column.SqlDataType, column.MaxLength.Value);
                case SqlDbType.NVarChar:
                case SqlDbType.VarChar:
                    // A null MaxLength becomes SqlMetaData.Max, and any length of int.MaxValue or
                    // more is also sent as Max; so MaxLength 50 gives a length of 50, while null
                    // or int.MaxValue gives max.
                    if ((column.MaxLength ?? SqlMetaData.Max) >= int.MaxValue)
                        return new SqlMetaData(column.ColumnName, column.SqlDataType, SqlMetaData.Max);
                    else
                        return new SqlMetaData(column.ColumnName, column.SqlDataType, column.MaxLength ?? SqlMetaData.Max);
                case SqlDbType.Decimal:
                case SqlDbType.Float:
                case SqlDbType.Real:
                    return new SqlMetaData(column.ColumnName, column.SqlDataType);
                case SqlDbType.Xml:
                    return new SqlMetaData(column.ColumnName, column.SqlDataType);
                case SqlDbType.Timestamp:
                    //http://msdn.microsoft.com/en-us/library/ms182776(SQL.90).aspx
                    throw new NotSupportedException("Timestamp column type is not supported");
                case SqlDbType.Udt:
                // Udt, Structured and every type not listed above throw NotImplementedException
                // carrying the type's name.
                case SqlDbType.Structured:
                default:
                    throw new NotImplementedException(column.SqlDataType.ToString());
            }

        }

        public SqlParameter GetSqlParameter(string parameterName)
        {
            if (string.IsNullOrEmpty(parameterName)) throw new ArgumentNullException("parameterName");
            // Adds the @ prefix when missing, so "Items" and "@Items" both produce "@Items".
            if (!parameterName.StartsWith("@")) parameterName = "@" + parameterName;

            return new SqlParameter
            {
                ParameterName = parameterName,
                Direction = ParameterDirection.Input,
                TypeName = TypeName,
                SqlDbType = SqlDbType.Structured,
                Value = (Data?.Any() == true) ? this : null
            };
        }



        #region IEnumerator<SqlDataRecord> Members

        SqlDataRecord IEnumerator<SqlDataRecord>.Current
        {
            // The same SqlDataRecord instance is returned for every row, and its values change on
            // the next MoveNext.
            get { return sqlRecord; }
        }

        #endregion

        #region IEnumerator Members

        object System.Collections.IEnumerator.Current
        {
            get { return sqlRecord; }
        }

        #endregion

        #region IEnumerable<SqlDataRecord> Members

        IEnumerator<SqlDataRecord> IEnumerable<SqlDataRecord>.GetEnumerator()
        {
            // Returns this same reader without resetting it, so a second enumeration starts from
            // wherever the shared item enumerator stopped.
            return this;
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this;
        }

        #endregion

        #region IEnumerator Members

        bool System.Collections.IEnumerator.MoveNext()
        {
            if (recordsEnumerator.MoveNext())
            {
                // Copies the output of GetRowValues into the one shared record, overwriting the
                // previous row's values.
                sqlRecord.SetValues(GetRowValues(recordsEnumerator.Current).ToArray());
                return true;
            }
            return false;
        }

        void System.Collections.IEnumerator.Reset()
        {
            recordsEnumerator.Reset();
        }

        #endregion

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    sqlRecord = null;
                    _dataColumns = null;
                    recordsEnumerator?.Dispose();
                    recordsEnumerator = null;
                    records = null;
                }
            }
            // Marked disposed even when called with disposing false, so a later Dispose(true)
            // releases nothing.
            disposedValue = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public override string ToString()
        {
            return typeof(T_Data).Name + " StructuredDataReader";
        }
    }
}
