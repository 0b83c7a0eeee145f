/*
 * Base for data-access classes that run SQL text or stored procedures against SQL Server through
 * Microsoft.Data.SqlClient. Most helpers funnel into Execute, which builds the command with
 * GetSqlCommand, retries listed transient errors up to MaxRetries, and hands the command to
 * ExecuteInternal. ExecuteInternal opens the connection, sets the timeout, runs the caller's
 * delegate and then closes the connection unless a transaction owns it. The connection string is
 * looked up by name among the supplied pairs and cached until ConnectionStringName changes. The
 * GetTable iterators instead stream rows over their own open connection, and the remaining helpers
 * build output parameters, XML payloads and paging parameters.
 */
using Obrovio.Common.DAL.Paging;
using Obrovio.Common.Mail;
using System;
using System.Configuration;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Threading;

namespace Obrovio.Common.DAL
{
	/// <summary>
	/// Atalhos para geração de command, comandos e parâmetros
	/// </summary>
	public abstract class DatabaseAccess
	{
		/// <summary>
		/// Receives the command already opened with its timeout set; whatever it returns becomes
		/// the result of Execute.
		/// </summary>
		protected delegate T DelegateCommand<T>(SqlCommand command);
		protected delegate SqlConnection DelegateGetConnection();

		/// <summary>
		/// Pairs the ExecuteNonQuery row count (DirectReturn) with the procedure's RETURN code
		/// (ReturnValue), as filled by ExecuteStoredProcedure(procedureName, transaction,
		/// parameters).
		/// </summary>
		protected struct SpReturn
		{
			public int DirectReturn;
			public Int32 ReturnValue;

			public SpReturn(int directReturn, Int32 returnValue)
			{
				this.DirectReturn = directReturn;
				this.ReturnValue = returnValue;
			}
		}

		/// <summary>
		/// Falls back to the configured default name while no name has been set or an empty one was
		/// set.
		/// </summary>
		public virtual string ConnectionStringName
		{
			get
			{
				return String.IsNullOrEmpty(selectedConnectionStringName) ?
					ApplicationContext.Current.Configuration.ConnectionStrings.DefaultConnectionStringName :
					selectedConnectionStringName;
			}
			set
			{
				this.selectedConnectionStringName = value;
				// Clearing the cache makes the ConnectionString getter resolve and rebuild the
				// string for the new name on next use.
				this.selectedConnectionString = null;
			}
		}

		public const string Column__TotalCount = "_TotalCount";
		protected const string FilteringParameter = "@Filter";
		protected const string SortingParameter = "@Sorting";
		protected const string PageIndex = "@PageIndex";
		protected const string PageSize = "@PageSize";
		protected const string At = "@";
		protected const string CmsResult = "@CmsResult";
		protected const int Result_Ok = 1;
		protected const string XmlSqlBit_True = "1";
		private const int Default_CommandTimeout = 300;

		protected const string Exception_SortFilterValidation_Message = "Error validating sort/filter parameters";
		protected const string Exception_SortFilterValidation_ParamName = "parameters.Validate";
		protected const string Exception_ExceededMaxPageSize = "Exceeded maximum page size: ";

		/// <summary>
		/// Used by MaxPageSize when no value was assigned; PageRequestParameters_Process rejects
		/// larger page sizes.
		/// </summary>
		protected const uint DefaultMaxPageSize = 1000;

		public string ServerVersion { get; private set; }

		/// <summary>
		/// Lets only the first executed command record ServerVersion.
		/// </summary>
		private volatile bool isServerVersionSet = false;

		protected KeyValuePair<string, string>[] connectionStrings;

		private string selectedConnectionString;
		private string selectedConnectionStringName;

		private uint? __MaxPageSize = null;
		public virtual uint MaxPageSize
		{
			get { return __MaxPageSize.HasValue ? __MaxPageSize.Value : DefaultMaxPageSize; }
			set { __MaxPageSize = value; }
		}

		private int? __commandTimeOut = null;
		/// <summary>
		/// Applied in seconds to every command run through ExecuteInternal; 300 unless a value was
		/// assigned.
		/// </summary>
		public virtual int CommandTimeout
		{
			get { return __commandTimeOut ?? Default_CommandTimeout; }
			set { __commandTimeOut = value; }
		}

		protected DatabaseAccess(params KeyValuePair<string, string>[] connectionStrings)
		{
			this.connectionStrings = connectionStrings;
		}

		protected DatabaseAccess(string connectionString)
		{
			// ConnectionStringName still resolves to the configured default here because no name
			// has been selected yet, so the single string is stored under that default key.
			this.connectionStrings = new[] { new KeyValuePair<string, string>(ConnectionStringName, connectionString) };
		}

		/// <summary>
		/// Uses every connection string from the application configuration, selected later by name.
		/// </summary>
		public DatabaseAccess() : this(ApplicationContext.Current.Configuration.ConnectionStrings.AllConnectionStrings) { }

		/// <summary>
		/// Sql Connection nunca pode ser partilhada entre thread's, de acordo com a documentação. Fazer novo.
		/// </summary>
		/// <returns></returns>
		protected virtual SqlConnection GetSqlConnection()
		{
			// Execute calls this for each attempt whose connection was released, so each try gets
			// a new connection.
			return new SqlConnection(this.ConnectionString);
		}

		public SqlTransactionContainer GetSqlTransactionContainer()
		{
			return new SqlTransactionContainer(GetSqlConnection(), true);
		}

		/// <summary>
		/// With the default of 1 the loop in Execute runs once and any error is rethrown;
		/// overriding this enables retries of the error numbers listed there.
		/// </summary>
		protected virtual int MaxRetries { get { return 1; } }
		/// <summary>
		/// Milliseconds passed to Thread.Sleep between retries; null means retry at once.
		/// </summary>
		protected virtual int? DelayBetweenRetries { get { return null; } }

		/// <summary>
		/// Personaliza um SqlCommand
		/// </summary>
		/// <param name="command">Query ou nome da SP</param>
		/// <param name="isProcedure">Query ou Stored Procedure?</param>
		/// <param name="parameters">Parámetros do comando</param>
		/// <returns></returns>
		SqlCommand GetSqlCommand(SqlConnection connection, SqlTransactionContainer transaction, string command, bool isProcedure, params SqlParameter[] parameters)
		{
			// With a transaction the command is bound to the transaction's own connection and the
			// connection argument is ignored.
			SqlCommand cmd = new SqlCommand(command, transaction != null ? transaction.Transaction.Connection : connection, transaction != null ? transaction.Transaction : null);
			if (isProcedure)
				cmd.CommandType = CommandType.StoredProcedure;
			else
				cmd.CommandType = CommandType.Text;
			if (transaction != null)
				cmd.Transaction = transaction.Transaction;
			// A null params array adds no parameters.
			if (parameters != null)
				for (int i = 0; i < parameters.Length; i++)
					cmd.Parameters.Add(parameters[i]);

			return cmd;
		}

		/// <summary>
		/// Serve como wrapper para a execução de qualquer SqlCommand., abstraindo-nos da logica de conexão
		/// </summary>
		/// <typeparam name="T">Tipo do resultado a retornar. Pode ser simplesmente int, DataSet, DataRow, DataTable...</typeparam>
		/// <param name="sqlCommand">O comando que queremos efectividade</param>
		/// <param name="onCommand">O que fazer com o resultado do comando</param>
		/// <returns>O que retorna _onCommand_</returns>
		T ExecuteInternal<T>(SqlCommand sqlCommand, DelegateCommand<T> onCommand)
		{
			try
			{
				if (sqlCommand.Connection.State != ConnectionState.Open)
					sqlCommand.Connection.Open();

				// The flag is set before reading the version, so later calls skip the read even if
				// this one fails.
				if (!isServerVersionSet)
				{
					isServerVersionSet = true;
					ServerVersion = sqlCommand.Connection.ServerVersion;
				}

				sqlCommand.CommandTimeout = this.CommandTimeout;

				return onCommand.Invoke(sqlCommand);
			}
			finally
			{
				// Close connection if sqlCommand.Connection if this sqlCommand.Connection isn't user managed.
				if (sqlCommand.Transaction == null)
				{
					sqlCommand.Connection.Close();
					sqlCommand.Connection.Dispose();
					sqlCommand.Connection = null;
				}
			}
		}

		/// <summary>
		/// Smarter, more responsible, more robust
		/// Turns: (up to) MaxRetries * Time to timeout + DelayBetweenRetries for each
		/// I'm saying "up to" because more specific exceptions bypass the retry algorithm
		/// </summary>
		/// <param name="command"></param>
		/// <param name="onCommand"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		protected T Execute<T>(DelegateGetConnection getConnection, SqlTransactionContainer transaction, string command, bool isProcedure, DelegateCommand<T> onCommand, params SqlParameter[] parameters)
		{
			// Counts attempts from 1; a retry happens only while tries is below MaxRetries.
			// Example with MaxRetries 3 and three timeouts: tries 1 and 2 break out of the switch,
			// sleep and increment, tries 3 meets tries >= MaxRetries and rethrows.
			int tries = 1;
			// A transaction with a connection supplies that connection; otherwise getConnection
			// creates a new one for the first attempt.
			using (SqlCommand cmd = this.GetSqlCommand((transaction?.Connection != null ? transaction.Transaction.Connection : getConnection.Invoke()), transaction, command, isProcedure, parameters))
			{
				try
				{
					while (tries <= MaxRetries)
					{
						try
						{
							// After a failed attempt without a transaction, ExecuteInternal has
							// disposed the connection and set it to null, so it is replaced here.
							if (cmd.Connection == null)
								cmd.Connection = getConnection();

							return ExecuteInternal<T>(cmd, onCommand);
						}
						catch (SqlException sqlEx)
						{
							Debugger.Debug(sqlEx);
							// Only the listed error numbers are retried; any other SqlException is
							// rethrown at once.
							switch (sqlEx.Number)
							{
								case -2: //Timeout Expired
								case 2: //SQL Server not found
								case 53: //SQL Server not avaiable!
								case 1205: //Deadlock
									if (tries >= MaxRetries) { cmd?.Dispose(); throw sqlEx; }
									break;
								default:
									cmd?.Dispose(); throw sqlEx;
							}
						}
						catch (Exception ex)
						{
							cmd?.Dispose();
							throw ex;
						}

						// The delay runs only on the retry path, after a retryable error that did
						// not exhaust the attempts.
						if (DelayBetweenRetries != null)
							Thread.Sleep(DelayBetweenRetries.Value);
						tries++;
					}
					// Reached only when MaxRetries is below 1 and no attempt is made, which is why
					// GetDataTable and GetDataTablesWithUnion replace a null result with an empty
					// table.
					return default;
				}
				finally
				{
					// Within a transaction the connection belongs to the transaction and stays
					// open for later commands.
					if (transaction == null)
					{
						cmd?.Connection?.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Shorthand for running command text outside any transaction.
		/// </summary>
		protected T ExecuteCommand<T>(string command, DelegateCommand<T> onCommand, params SqlParameter[] parameters)
		{
			return this.ExecuteCommand(command, null, onCommand, parameters);
		}

		protected T ExecuteStoredProcedure<T>(string procedureName, DelegateCommand<T> onCommand, params SqlParameter[] parameters)
		{
			return this.ExecuteStoredProcedure(procedureName, null, onCommand, parameters);
		}

		protected T ExecuteCommand<T>(string command, SqlTransactionContainer transaction, DelegateCommand<T> onCommand, params SqlParameter[] parameters)
		{
			return this.Execute(new DelegateGetConnection(this.GetSqlConnection), transaction, command, false, onCommand, parameters);
		}

		protected T ExecuteStoredProcedure<T>(string procedureName, SqlTransactionContainer transaction, DelegateCommand<T> onCommand, params SqlParameter[] parameters)
		{
			return this.Execute(new DelegateGetConnection(this.GetSqlConnection), transaction, procedureName, true, onCommand, parameters);
		}

		protected SpReturn ExecuteStoredProcedure(string procedureName, SqlTransactionContainer transaction, params SqlParameter[] parameters)
		{
			// ExecuteNonQuery fills this parameter with the procedure's RETURN code;
			// Convert.ToInt32 turns a null value into 0.
			SqlParameter spReturnValue = new SqlParameter { Direction = ParameterDirection.ReturnValue };
			// Union drops duplicate references, so the return parameter is appended once even if
			// it was already among the parameters.
			parameters = parameters.Union(new SqlParameter[] { spReturnValue }).ToArray();
			int directValue = ExecuteStoredProcedure(procedureName, transaction, cmd => cmd.ExecuteNonQuery(), parameters);
			return new SpReturn(directValue, Convert.ToInt32(spReturnValue.Value));
		}

		protected delegate void DelegateCommandResult(SqlCommand command, int result);

		/// <summary>
		/// Shorthand for the transaction-aware overload with no transaction.
		/// </summary>
		protected void ExecuteStoredProcedure(string procedureName, DelegateCommandResult onExecuted, params SqlParameter[] parameters)
		{
			ExecuteStoredProcedure(procedureName, null, onExecuted, parameters);
		}

		/// <summary>
		/// Runs the procedure with a "@ResultValue" parameter added for its RETURN code, then hands
		/// onExecuted the command and the number of rows affected.
		/// </summary>
		protected void ExecuteStoredProcedure(string procedureName, SqlTransactionContainer transaction, DelegateCommandResult onExecuted, params SqlParameter[] parameters)
		{
			var resultValue = new SqlParameter("@ResultValue", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };
			// The return parameter is not handed back; onExecuted can read it from cmd.Parameters.
			// The lambda's affected count becomes Execute's result and is discarded here.
			ExecuteStoredProcedure(procedureName, transaction, cmd => { int affected = cmd.ExecuteNonQuery(); onExecuted(cmd, affected); return affected; },
				parameters.Concat(new[] { resultValue }).ToArray());
		}

		/// <summary>
		/// Shorthand for the transaction-aware overload with no transaction.
		/// </summary>
		protected T ExecuteStoredProcedure<T>(string procedureName, Action<SqlCommand> onExecuted, params SqlParameter[] parameters)
		{
			return ExecuteStoredProcedure<T>(procedureName, null, onExecuted, parameters);
		}

		/// <summary>
		/// Runs the procedure, then hands onExecuted the command; returns the number of rows affected.
		/// </summary>
		protected T ExecuteStoredProcedure<T>(string procedureName, SqlTransactionContainer transaction, Action<SqlCommand> onExecuted, params SqlParameter[] parameters)
		{
			// The row count is boxed as an int before the cast to T.
			return ExecuteStoredProcedure(procedureName, transaction, cmd => { object affected = cmd.ExecuteNonQuery(); onExecuted(cmd); return (T)affected; }, parameters);
		}

		/// <summary>
		/// Shorthand for the transaction-aware overload with no transaction.
		/// </summary>
		protected T ExecuteStoredProcedure<T>(string procedureName, Func<int, T> onExecuted, params SqlParameter[] parameters)
		{
			return ExecuteStoredProcedure(procedureName, null, onExecuted, parameters);
		}

		/// <summary>
		/// Runs the procedure and returns what onExecuted makes of the number of rows affected.
		/// </summary>
		protected T ExecuteStoredProcedure<T>(string procedureName, SqlTransactionContainer transaction, Func<int, T> onExecuted, params SqlParameter[] parameters)
		{
			// Example: a procedure updating 3 rows with onExecuted n => n > 0 returns true.
			return ExecuteStoredProcedure(procedureName, transaction, cmd => onExecuted(cmd.ExecuteNonQuery()), parameters);
		}

		/// <summary>
		/// Shorthand for the transaction-aware overload with no transaction.
		/// </summary>
		protected int ExecuteStoredProcedure(string procedureName, Func<IDataRecord, int> onRecord, params SqlParameter[] parameters)
		{
			return ExecuteStoredProcedure(procedureName, null, onRecord, parameters);
		}

		/// <summary>
		/// Runs the procedure and returns what onRecord reads from the first row it selects, or 0
		/// when it selects none. Output parameters are set once this returns.
		/// </summary>
		protected int ExecuteStoredProcedure(string procedureName, SqlTransactionContainer transaction, Func<IDataRecord, int> onRecord, params SqlParameter[] parameters)
		{
			return ExecuteStoredProcedure(procedureName, transaction, cmd =>
			{
				using (SqlDataReader dr = cmd.ExecuteReader())
					return dr.Read() ? onRecord(dr) : 0;
			}, parameters);
		}

		/// <summary>
		/// Runs the text as a plain query with no parameters and no transaction.
		/// </summary>
		protected DataTable GetDataTable(string command)
		{
			return this.GetDataTable(command, null, false);
		}

		protected DataTable GetDataTable(string command, bool isProcedure, params SqlParameter[] parameters)
		{
			return this.GetDataTable(command, null, isProcedure, parameters);
		}

		protected DataTable GetDataTable(string command, SqlTransactionContainer transaction, bool isProcedure, params SqlParameter[] parameters)
		{
			// The reader is disposed before the lambda returns, so the table holds all rows once
			// the connection is closed.
			var result = this.Execute(new DelegateGetConnection(this.GetSqlConnection),
				transaction,
				command,
				isProcedure,
				cmd =>
				{
					DataTable dt = new DataTable();
					using (SqlDataReader dr = cmd.ExecuteReader())
						dt.Load(dr);
					return dt;
				},
				parameters);

			if (result == null)
				result = new DataTable();

			return result;
		}

		/// <summary>
		/// Runs lazily: the connection opens when enumeration starts and stays open until the
		/// enumeration ends or the enumerator is disposed. Each row gets its own value array, so
		/// yielded rows remain valid after the reader moves on. Rows share one ColumnMapping built
		/// from the reader's columns.
		/// </summary>
		protected IEnumerable<RowContainer> GetTable(string sqlQuery, SqlTransactionContainer transaction, bool isProcedure, params SqlParameter[] sqlParameters)
		{
			using (var connection = this.GetSqlConnection())
			{
				connection.Open();

				using (var cmd = GetSqlCommand(connection, transaction, sqlQuery, isProcedure, sqlParameters))
				using (var reader = cmd.ExecuteReader())
				{
					int fieldCount = reader.FieldCount;
					var colMapping = new ColumnMapping();
					colMapping.InitColumnMapper(reader, null);

					while (reader.Read())
					{
						var rowValues = new object[fieldCount];
						reader.GetValues(rowValues);

						var rowContainer = new RowContainer(colMapping, rowValues);
						yield return rowContainer;
					}
				}
			}
		}

		/// <summary>
		/// Same streaming as GetTable, but the column mapping is a new T_ColumnMapper, so callers
		/// get RowContainer rows typed to their own mapper.
		/// </summary>
		protected IEnumerable<RowContainer<T_ColumnMapper>> GetTable<T_ColumnMapper>(string sqlQuery, SqlTransactionContainer transaction = null, bool isProcedure = false, params SqlParameter[] parameters)
			where T_ColumnMapper : ColumnMapping, new()
		{
			using (var connection = this.GetSqlConnection())
			{
				connection.Open();

				using (var cmd = GetSqlCommand(connection, transaction, sqlQuery, isProcedure, parameters))
				using (var reader = cmd.ExecuteReader())
				{
					int fieldCount = reader.FieldCount;
					var colMapping = new T_ColumnMapper();
					colMapping.InitColumnMapper(reader, null);

					while (reader.Read())
					{
						var rowValues = new object[fieldCount];
						reader.GetValues(rowValues);

						var rowContainer = new RowContainer<T_ColumnMapper>(colMapping, rowValues);
						yield return rowContainer;
					}
				}
			}
		}

		/// <summary>
		/// Columns of later result sets are added to the table when their names are new, and rows
		/// of sets lacking a column leave it empty.
		/// </summary>
		protected DataTable GetDataTablesWithUnion(string command, bool isProcedure, params SqlParameter[] parameters)
		{
			var result = Execute(new DelegateGetConnection(GetSqlConnection),
				null,
				command,
				isProcedure,
				cmd =>
				{
					DataTable dt = new DataTable();
					using (SqlDataReader dr = cmd.ExecuteReader())
					{
						do
						{
							// Load reads one result set and moves to the next, closing the reader
							// after the last; the loop keeps merging every result set into
							// one table, matching columns by name.
							dt.Load(dr);
						} while (!dr.IsClosed);
					}

					return dt;
				},
				parameters);

			if (result == null)
				result = new DataTable();

			return result;
		}

		/// <summary>
		/// Returns the first row of the result, or null when there are no rows.
		/// </summary>
		protected DataRow GetSingleRow(string command, bool isProcedure, params SqlParameter[] parameters)
		{
			var result = this.GetDataTable(command, isProcedure, parameters);
			if (result != null && result.Rows.Count > 0)
				return result.Rows[0];
			return null;
		}

		/// <summary>
		/// Same as the overload above, but runs inside the given transaction when one is passed.
		/// </summary>
		protected DataRow GetSingleRow(string command, SqlTransactionContainer transaction, bool isProcedure, params SqlParameter[] parameters)
		{
			var result = this.GetDataTable(command, transaction, isProcedure, parameters);
			if (result != null && result.Rows.Count > 0)
				return result.Rows[0];
			return null;
		}

		/// <summary>
		/// Update para adicionar directamente a ApplicationName à ConnectionString
		/// Quem quiser, de futuro, pode personalizar esta e provavelmente será necessário.
		/// </summary>
		protected virtual string ConnectionString
		{
			// Resolution happens on first use and is cached in selectedConnectionString; a name
			// with no match yields null and is looked up again on each call.
			get
			{
				if (String.IsNullOrEmpty(selectedConnectionString))
				{
					selectedConnectionString = connectionStrings.FirstOrDefault(cstr => cstr.Key == ConnectionStringName).Value;

					// When an application name is configured, it replaces the Application Name in
					// the connection string, so server sessions show that name.
					if (!String.IsNullOrEmpty(selectedConnectionString) && !String.IsNullOrEmpty(ApplicationContext.Current.ApplicationName))
					{
						var connectionBuilder = new SqlConnectionStringBuilder(selectedConnectionString);
						connectionBuilder.ApplicationName = ApplicationContext.Current.ApplicationName;
						selectedConnectionString = connectionBuilder.ConnectionString;
					}
				}
				return selectedConnectionString;
			}
		}

		protected T GetValue<T>(SqlParameter param)
		{
			return param.GetValue<T>();
		}

		/// <summary>
		/// Cria um SqlParameter de output
		/// </summary>
		/// <param name="parameterName">Nome do parâmetro</param>
		/// <param name="dbType">Tipo de dados</param>
		/// <returns></returns>
		protected SqlParameter CreateOutput(string parameterName, SqlDbType dbType)
		{
			// Always a pure output parameter whose value starts as DBNull.
			return CreateOutput(parameterName, dbType, null, ParameterDirection.Output);
		}

		/// <summary>
		/// Cria um SqlParameter de output ou inout caso value != null
		/// </summary>
		/// <param name="parameterName">Nome do parâmetro</param>
		/// <param name="dbType">Tipo de dados</param>
		/// <param name="value">inicializa como input e output</param>
		/// <returns></returns>
		protected SqlParameter CreateOutput(string parameterName, SqlDbType dbType, object value = null)
		{
			// Example: a value of 5 gives an InputOutput parameter starting at 5; a null value
			// gives an Output parameter starting at DBNull.
			return CreateOutput(parameterName, dbType, value, value == null ? ParameterDirection.Output : ParameterDirection.InputOutput);
		}

		/// <summary>
		/// Create SqlParameter custom, p. ex.: output with value to get partial update result, such as Id and version.
		/// </summary>
		/// <param name="parameterName">Nome do parâmetro</param>
		/// <param name="dbType">Tipo de dados</param>
		/// <param name="value">optional initialized value</param>
		/// <param name="direction">Parameter direction. Default Out.</param>
		/// <returns></returns>
		protected SqlParameter CreateOutput(string parameterName, SqlDbType dbType, object value = null, ParameterDirection direction = ParameterDirection.Output)
		{
			SqlParameter p = new SqlParameter();
			if (!string.IsNullOrEmpty(parameterName))
				p.ParameterName = parameterName.StartsWith("@") ? parameterName : "@" + parameterName;
			p.SqlDbType = dbType;
			p.Direction = direction;
			if (direction != ParameterDirection.ReturnValue) //Condição adicionada porque dava erro a definir o value para SqlParameters de direction returnvalue
				p.Value = value == null ? DBNull.Value : value;
			return p;
		}

		/// <summary>
		/// Builds an unnamed ReturnValue parameter, of type int unless another type is passed, for
		/// reading a procedure's RETURN code.
		/// </summary>
		protected SqlParameter CreateReturn(SqlDbType dbType = SqlDbType.Int)
		{
			return CreateOutput(string.Empty, dbType, null, ParameterDirection.ReturnValue);
		}

		protected const string Src = "src";
		protected const string XmlNil = "nil";
		protected const string XmlXsi = "xsi";
		protected const string XmlItemsToDelete = "ItemsToDelete";
		protected const string XmlItem = "Item";
		protected const string XmlId = "Id";
		/// <summary>
		/// The XML Schema instance namespace, used for the xsi prefix and the nil attribute.
		/// </summary>
		protected XNamespace XmlNamespace = "http://www.w3.org/2001/XMLSchema-instance";

		/// <summary>
		/// Placing content under a new XDocument lets the xmlns:xsi declaration be added to it as
		/// root; the same element is returned, now declaring xsi for nil attributes inside it.
		/// </summary>
		protected XElement Xml_GetDocument(XElement content)
		{
			XDocument document = new XDocument();
			document.Add(content);

			document.Root.Add(new XAttribute(XNamespace.Xmlns + XmlXsi, XmlNamespace.ToString()));

			return content;
		}

		/// <summary>
		/// Produces xsi:nil="true" by default, or "false" when IsNull is false.
		/// </summary>
		protected XAttribute Xml_GetNilAttributeValue(bool IsNull = true)
		{
			return new XAttribute(this.XmlNamespace + XmlNil, IsNull);
		}

		/// <summary>
		/// Example: ids 4 and 7 give ItemsToDelete with two Item children holding Id 4 and Id 7;
		/// null or empty input gives an empty ItemsToDelete element.
		/// </summary>
		protected XElement Xml_IdsToDelete<PKType>(IEnumerable<PKType> idToDelete)
			where PKType : struct
		{
			if (idToDelete != null && idToDelete.Count() > 0)
			{
				return new XElement(XmlItemsToDelete, idToDelete
					.Select(id => new XElement(XmlItem, new XElement(XmlId, id))));
			}
			else
			{
				return new XElement(XmlItemsToDelete);
			}
		}

		/// <summary>
		/// Success means the RETURN code equals Result_Ok (1); the parameter value is parsed as
		/// XML. A null or DBNull parameter value gives null instead of a result.
		/// </summary>
		protected DalResult DalResult_Extract(SpReturn spReturn, SqlParameter sqlParameter)
		{
			if (sqlParameter != null && sqlParameter.Value != null && sqlParameter.Value != DBNull.Value)
			{
				var dalResult = new DalResult(spReturn.ReturnValue == Result_Ok, spReturn.ReturnValue, spReturn.DirectReturn, XElement.Parse(sqlParameter.Value.ToString()));
				return dalResult;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Validates parameters, computes MaxPageSize thresholds, converts input conditions into Sql Xml parameters (example of @Sorting and @Filtering)
		/// </summary>
		/// <param name="parameters"></param>
		/// <param name="sortingSqlParameter"></param>
		/// <param name="filteringSqlParameter"></param>
		protected void PageRequestParameters_Process(PageRequestParameters parameters, ref string[] AllowedColumns, Type ViewModelType, out SqlParameter sortingSqlParameter, out SqlParameter filteringSqlParameter)
		{
			// Checks run in order: null arguments, the parameters' own validation against the
			// allowed columns and view model, then the page size.
			if (parameters == null)
				throw new ArgumentNullException(nameof(parameters));

			if (AllowedColumns == null)
				throw new ArgumentNullException(nameof(AllowedColumns));

			if (ViewModelType == null)
				throw new ArgumentNullException(nameof(ViewModelType));

			// When validation gives no messages the generic message is used; otherwise the
			// messages are joined with "; ".
			if (!parameters.Validate(AllowedColumns, ViewModelType, out var errorMessages, ""))
				throw new ArgumentException(errorMessages != null ? String.Join("; ", errorMessages) : Exception_SortFilterValidation_Message, Exception_SortFilterValidation_ParamName);

			// Example: a page size of 1500 with the default MaxPageSize of 1000 throws; exactly
			// 1000 passes.
			if (parameters.pageSize > MaxPageSize)
				throw new ArgumentOutOfRangeException(nameof(parameters.pageSize), parameters.pageSize, (Exception_ExceededMaxPageSize + parameters.pageSize));

			//~ Convert into xml
			sortingSqlParameter = new SqlParameter(SortingParameter, SqlDbType.Xml)
			{
				Direction = ParameterDirection.Input,
				Value = new SqlXml(parameters.GetSortingXml().CreateReader())
			};

			// The filter XML is built against ViewModelType and sent as the @Filter XML parameter,
			// alongside @Sorting above.
			filteringSqlParameter = new SqlParameter(FilteringParameter, SqlDbType.Xml)
			{
				Direction = ParameterDirection.Input,
				Value = new SqlXml(parameters.GetFilterXml(ViewModelType).CreateReader())
			};
		}

		/// <summary>
		/// Pairs an id with a new id and a row version for a row.
		/// </summary>
		protected struct RowIdValue<TId>
		{
			public TId LocalId { get; private set; }
			public TId NewId { get; private set; }
			public RowVersion Version { get; private set; }
			/// <summary>
			/// True when either id differs from its type's default; e.g. with int ids, (0, 0) is
			/// false and (0, 12) is true.
			/// </summary>
			public bool HasValue { get { return !LocalId.Equals(default(TId)) || !NewId.Equals(default(TId)); } }

			/// <summary>
			/// Passes a version of 0, converted to RowVersion like the ulong overload.
			/// </summary>
			public RowIdValue(TId id, TId newId) : this(id, newId, 0ul) { }
			public RowIdValue(TId id, TId newId, ulong version)
			{
				this.LocalId = id;
				this.NewId = newId;
				this.Version = (RowVersion)version;
			}
			public RowIdValue(TId id, TId newId, RowVersion version)
			{
				this.LocalId = id;
				this.NewId = newId;
				this.Version = version;
			}

			/// <summary>
			/// The version arrives as a base64 string and is handed to the RowVersion constructor.
			/// </summary>
			public RowIdValue(TId id, TId newId, string base64StrVersion)
			{
				this.LocalId = id;
				this.NewId = newId;
				this.Version = new RowVersion(base64StrVersion);
			}

			public override string ToString()
			{
				// Example: LocalId 5 and NewId 12 give "5 - 12"; the version is not shown.
				return $"{LocalId} - {NewId}";
			}
		}
	}
}
