/*
 * Maps result-set column names to their ordinal positions, so callers can look up a column index
 * by name. InitColumnMapper must run exactly once, from either a SqlDataReader or a list of names.
 * It records the names and fills a lazily built dictionary through the private indexer setter.
 * Until then, the indexer and Contains throw InvalidOperationException. The dictionary's comparer
 * is chosen on first use: it is case-insensitive unless ColumnNames.IsUnique() returns false.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrovio.Common.DAL
{
    public class ColumnMapping
    {
        private bool? _canUseCaseSensitiveSearching;
        private Dictionary<string, int> _columnsIndexes;
        private bool _isInitialized;
        protected int FieldCount;
        public string[] ColumnNames;

        #region lazy properties

        /// <summary>
        /// Stays false before initialization. After that it is computed once from ColumnNames and
        /// cached, so later changes to ColumnNames do not affect it.
        /// </summary>
        protected bool UseCaseSensitiveSearching
        {
            get
            {
                if (_isInitialized && !_canUseCaseSensitiveSearching.HasValue)
                {
                    _canUseCaseSensitiveSearching = !ColumnNames.IsUnique();
                }
                return _canUseCaseSensitiveSearching.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Returns null until the object is initialized. The comparer is fixed when the dictionary
        /// is first created, so UseCaseSensitiveSearching is settled at that moment.
        /// </summary>
        protected Dictionary<string, int> ColumnsIndexes
        {
            get
            {
                if (_isInitialized && _columnsIndexes == null)
                {
                    _columnsIndexes = new Dictionary<string, int>(UseCaseSensitiveSearching
                        ? StringComparer.CurrentCulture
                        : StringComparer.CurrentCultureIgnoreCase);
                }
                return _columnsIndexes;
            }
        }
        #endregion

        #region constructors

        public ColumnMapping()
        {
            ColumnNames = new string[0];
            _canUseCaseSensitiveSearching = null;
            _columnsIndexes = null;
            _isInitialized = false;
        }
        public ColumnMapping(SqlDataReader reader)
            : this()
        {
            InitColumnMapper(reader);
        }

        #endregion

        #region initialization

        /// <summary>
        /// A non-null reader takes precedence over columnNames. When both are null an
        /// ArgumentNullException is thrown, and a second call throws InvalidOperationException.
        /// </summary>
        public virtual void InitColumnMapper(SqlDataReader reader, IEnumerable<string> columnNames = null)
        {
            if (_isInitialized)
                throw new InvalidOperationException("Cannot call InitColumnMapper on already initialised " + GetType().Name + " object.");

            if (reader != null)
            {
                FieldCount = reader.FieldCount;
                ColumnNames = new string[FieldCount];
                for (int columnIndex = 0; columnIndex < FieldCount; columnIndex++)
                {
                    ColumnNames[columnIndex] = reader.GetName(columnIndex);
                }
            }
            else if (columnNames != null)
            {
                ColumnNames = columnNames.ToArray();
                FieldCount = ColumnNames.Length;
            }
            else
            {
                throw new ArgumentNullException("reader");
            }

            // Set before the loop because the indexer setter and the lazy ColumnsIndexes refuse to
            // work on an uninitialized object.
            _isInitialized = true;

            // Example: Id, Name gives Id→0 and Name→1. A repeated name keeps its last index, so
            // Id, Name, Id maps Id to 2.
            for (int columnIndex = 0; columnIndex < FieldCount; columnIndex++)
            {
                this[ColumnNames[columnIndex]] = columnIndex;
            }
        }

        #endregion

        #region public methods and properties

        public int this[string columnName]
        {
            get
            {
                if (!_isInitialized)
                    throw new InvalidOperationException("Object " + GetType().Name + " is not initialised.");

                int columnIndex;
                // Unknown names throw KeyNotFoundException carrying the name; Contains tests for a
                // name without an exception.
                if (!ColumnsIndexes.TryGetValue(columnName, out columnIndex))
                {
                    throw new KeyNotFoundException(columnName);
                }

                return columnIndex;

            }
            private set
            {
                if (!_isInitialized)
                    throw new InvalidOperationException("Object " + GetType().Name + " is not initialised.");

                ColumnsIndexes[columnName] = value;
            }
        }

        public bool Contains(string columnName)
        {
            if (!_isInitialized)
                throw new InvalidOperationException("Object " + GetType().Name + " is not initialised.");
            return ColumnsIndexes.ContainsKey(columnName);
        }

        #endregion
    }
}
