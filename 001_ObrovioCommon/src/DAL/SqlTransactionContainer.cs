/*
 * Wraps one SQL connection and one transaction so that a using block ends with a commit or a
 * rollback. The connection string comes from an explicitly set ConnectionString, otherwise from
 * the configured string named by ConnectionStringName, and that name itself falls back to the
 * configured default name. BeginTransaction must run before Commit or Rollback have any effect.
 * Each of those acts at most once per transaction, sets its flag, and then raises its event.
 */
using Microsoft.Data.SqlClient;
using Obrovio.Common.Application;
using System;
using System.Configuration;
using System.Data;

namespace Obrovio.Common.DAL
{
    public class SqlTransactionContainer : IDisposable
    {
        public class SqlTransactionEventArgs : EventArgs
        {
            public SqlTransactionContainer Transaction { get; private set; }
            public SqlTransactionEventArgs(SqlTransactionContainer transaction)
            {
                Transaction = transaction;
            }
        }
        public delegate void SqlTransactionEventHandler(SqlTransactionEventArgs eventArgs);
        public event SqlTransactionEventHandler OnCommited;
        public event SqlTransactionEventHandler OnRolledBack;

        private string selectedConnectionStringName;
        private string customConnectionString;

        public virtual string ConnectionStringName
        {
            get
            {
                // An empty or null name counts as unset, so assigning "" restores the default
                // name.
                if (string.IsNullOrEmpty(selectedConnectionStringName))
                    return ApplicationContext.Current.Configuration.ConnectionStrings.DefaultConnectionStringName;
                return selectedConnectionStringName;
            }
            set { selectedConnectionStringName = value; }
        }

        public virtual string ConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(customConnectionString))
                {
                    // Looked up on every read, so changing ConnectionStringName before
                    // BeginTransaction changes which connection is opened.
                    return ApplicationContext.Current.Configuration.ConnectionStrings[ConnectionStringName];
                }
                return customConnectionString;
            }
            set { customConnectionString = value; }
        }

        public SqlTransaction Transaction { get; set; }
        public SqlConnection Connection { get; set; }
        public bool IsCommited { get; set; }
        public bool IsRolledBack { get; set; }
        public bool AutoCommit { get; set; }

        public SqlTransactionContainer(bool autoCommit = true)
            : this((SqlConnection)null, autoCommit)
        { }

        public SqlTransactionContainer(SqlConnection sqlConnection, bool autoCommit = true)
        {
            AutoCommit = autoCommit;
            Connection = sqlConnection;
        }

        public void BeginTransaction()
        {
            if (Connection == null)
            {
                // Created only when no connection was supplied; a supplied or created connection
                // is opened if not already open, then the transaction starts on it.
                Connection = new SqlConnection(ConnectionString);
            }
            if (Connection.State != ConnectionState.Open)
                Connection.Open();
            Transaction = Connection.BeginTransaction();
        }

        public void Commit()
        {
            // Does nothing when no transaction was begun or when it has already ended, so calling
            // Commit twice, or after Rollback, neither throws nor raises OnCommited again.
            if (!IsCommited && !IsRolledBack && Transaction != null)
            {
                Transaction.Commit();
                // The flag is set before the event fires, so handlers already see IsCommited as
                // true.
                IsCommited = true;
                if (OnCommited != null)
                    OnCommited(new SqlTransactionEventArgs(this));
            }
        }

        public void Rollback()
        {
            if (!IsCommited && !IsRolledBack && Transaction != null)
            {
                Transaction.Rollback();
                IsRolledBack = true;
                if (OnRolledBack != null)
                    OnRolledBack(new SqlTransactionEventArgs(this));
            }
        }

        /// <summary>
        /// With AutoCommit, an unfinished transaction is committed on dispose; otherwise it is
        /// rolled back. Rollback does nothing if already committed. When the commit or rollback
        /// throws, the transaction and the connection are still disposed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (Transaction != null)
                {
                    if (AutoCommit && !IsRolledBack && !IsCommited)
                    {
                        this.Commit();
                    }
                    else
                    {
                        this.Rollback();
                    }
                }
            }
            finally
            {
                if (Transaction != null)
                {
                    Transaction.Dispose();
                    Transaction = null;
                }
                // The connection is disposed even when it was passed in through the constructor,
                // so it does not outlive this container.
                if (Connection != null)
                {
                    Connection.Dispose();
                    Connection = null;
                }
            }
        }
    }

}
