using System;
using System.Configuration;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;
using Obrovio.Common.DAL;

namespace Obrovio.Common.Communication.WebCalls
{
    public class WebCallsDAL : UniformDatabaseAccess<WebCallsDAL>
    {
        /// <summary>
        /// Overrides the connectionstring value obtained from the base class. If the connection string name "WebCallsConnectionString"
        /// cannot be found in the application context at run time, the base (uniform) connection string will be used instead.
        /// </summary>
        public override string ConnectionStringName
        {
            // Evaluated on every access, so a dedicated connection string added to configuration
            // is picked up without a restart.
            get
            {
                var dedicatedSettings = ConfigurationManager.ConnectionStrings["WebCallsConnectionString"];
                // A dedicated entry with an empty connection string counts as absent and the base
                // name is used.
                if (dedicatedSettings != null && !String.IsNullOrEmpty(dedicatedSettings.ConnectionString))
                {
                    return "WebCallsConnectionString";
                }
                else
                    return base.ConnectionStringName;
            }
        }

        #region SQL functions

        /// <summary>
        /// Adds or edits a row in the WebCalls table.
        /// </summary>
        internal int WebCalls_Save(int? webCallId, int queueId, DateTime created, bool requireSequence, bool isCompleted, byte originatingServerId, string url, string method,
            string requestHeaders, string requestBody, int? responseCode, int? operationTimeTaken, string responseBody,
            string objectState, string onRequest, string onResponse, DateTime? dateCompleted, DateTime? executeAtDate, int? maxRetries, SqlTransactionContainer transaction = null)
        {
            // A null id passes DBNull into the output parameter, which makes the procedure add a
            // row; a value edits that row. The id that ends up saved is returned.
            var outParam = CreateOutput("@WCA_CallId", SqlDbType.Int, (object)webCallId ?? DBNull.Value);
            // The optional transaction lets the call row be saved together with other writes.
            ExecuteStoredProcedure("[cms].[WebCalls_AddOrEdit]",
                transaction,
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@WCQ_QueueId", queueId),
                new SqlParameter("@WCA_Created",created),
                new SqlParameter("@WCA_RequireSequence", requireSequence),
                new SqlParameter("@WCA_IsCompleted", isCompleted),
                new SqlParameter("@WCA_OriginatingServerId", originatingServerId),
                new SqlParameter("@WCA_Url", url ?? (object)DBNull.Value),
                new SqlParameter("@WCA_Method", method ?? (object)DBNull.Value),
                new SqlParameter("@WCA_ReqestHeaders", requestHeaders ?? (object)DBNull.Value),
                new SqlParameter("@WCA_RequestBody", requestBody ?? (object)DBNull.Value),
                new SqlParameter("@WCA_ResponseCode", responseCode ?? (object)DBNull.Value),
                new SqlParameter("@WCA_OperationTimeTaken", operationTimeTaken ?? (object)DBNull.Value),
                new SqlParameter("@WCA_ResponseBody", responseBody ?? (object)DBNull.Value),
                new SqlParameter("@WCA_ObjectState", objectState ?? (object)DBNull.Value),
                new SqlParameter("@WCA_OnRequest", onRequest ?? (object)DBNull.Value),
                new SqlParameter("@WCA_OnResponse", onResponse ?? (object)DBNull.Value),
                new SqlParameter("@WCA_DateCompleted", dateCompleted ?? (object)DBNull.Value),
                new SqlParameter("@WCA_ExecuteAtDate", executeAtDate ?? (object)DBNull.Value),
                new SqlParameter("@WCA_MaxRetries", maxRetries ?? (object)DBNull.Value),
                outParam);
            // The output value is read only after the procedure has run.
            return outParam.GetValue<int>();
        }

        /// <summary>
        /// Adds a call history row and returns the newly created call history id.
        /// </summary>
        internal Guid WebCalls_History_Add(int webCallId, DateTime date, byte server, string url, int responseCode, int operationTimeTaken, string responseHeaders, string responseBody, SqlTransactionContainer transaction = null)
        {
            // The history id is created by the database and returned through this output
            // parameter.
            var outParam = CreateOutput("@WCH_CallHistoryId", SqlDbType.UniqueIdentifier);
            ExecuteStoredProcedure("[cms].[WebCalls_History_Add]", transaction, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@WCA_CallId", webCallId),
                new SqlParameter("@WCH_Date", date),
                new SqlParameter("@WCH_Server", server),
                new SqlParameter("@WCH_Url", url ?? (object)DBNull.Value),
                new SqlParameter("@WCH_ResponseCode", responseCode),
                new SqlParameter("@WCH_OperationTimeTaken", operationTimeTaken),
                new SqlParameter("@WCH_ResponseHeaders", responseHeaders ?? (object)DBNull.Value),
                new SqlParameter("@WCH_ResponseBody", responseBody ?? (object)DBNull.Value),
                outParam);
            return outParam.GetValue<Guid>();
        }

        /// <summary>
        /// Performs two actions in one:
        /// - fetches any incompleted item either because it belongs to this server or it does not have a source server defined;
        /// - flags the web call to be owned by this server id avoiding creating race conditions across load balanced servers.
        /// </summary>
        /// <param name="serverId">Source servier ID. Call will be created only for this server id or it should be 0 for any.</param>
        /// <param name="queueId"></param>
        /// <returns>A DataTable that matches the DB type AND <see cref="T:WebCalls_Type"/> defined in the [cms] DB schema.</returns>
        internal DataTable WebCalls_Dequeue(byte serverId, int queueId, SqlTransactionContainer transaction= null)
        {
            // Dequeueing both reads and claims rows for this server in one database call, so two
            // load-balanced servers do not pick the same call. A server id of 0 means any server.
            return GetDataTable("select * from [cms].[WebCalls_Dequeue](@ServerId, @QueueId)", transaction, false,
                new SqlParameter("@ServerId", serverId),
                new SqlParameter("@QueueId", queueId));
        }

        /// <summary>
        /// Returns an uncompleted web call by its identifier.
        /// </summary>
        /// <param name="callId">Identifier of the web call.</param>
        /// <param name="queueId"></param>
        /// <returns>A DataTable that matches the DB type AND <see cref="T:WebCalls_Type"/> defined in the [cms] DB schema.</returns>
        internal DataTable WebCalls_Dequeue(int callId, int queueId, SqlTransactionContainer transaction = null)
        {
            // The queue id is accepted but not passed on; the lookup is by call id alone.
            return GetDataTable("select * from [cms].[WebCalls_GetNotCompletedById](@CallId)", transaction, false,
                new SqlParameter("@CallId", callId));
        }

        /// <summary>
        /// Returns the id of the first uncompleted web call in a queue.
        /// </summary>
        /// <param name="queueId"></param>
        /// <returns>The id for the call.</returns>
        internal object WebCalls_GetFirstUncompletedId(int queueId)
        {
            // Returns the raw scalar, which can be DBNull when the queue has no uncompleted call.
            return ExecuteCommand("select [cms].[WebCalls_GetFirstUncompletedId](@QueueId)",
                cmd => cmd.ExecuteScalar(),
                new SqlParameter("@QueueId", queueId)
                );
        }

        /// <summary>
        /// Get response body by id
        /// </summary>
        /// <param name="callId"></param>
        /// <returns>Retrieves records from the db by identifier</returns>
        internal object WebCalls_GetResponseBodyById(int callId)
        {
            // Returns the raw scalar, which can be DBNull when there is no body.
            return ExecuteCommand("select [cms].[WebCalls_GetResponseBodyById](@CallId)",
                cmd => cmd.ExecuteScalar(),
                new SqlParameter("@CallId", callId)
                );
        }

        /// <summary>
        /// Returns all the web calls queues.
        /// </summary>
        public DataTable WebCalls_Queues_Get(SqlTransactionContainer transaction = null)
        {
            return GetDataTable("select * from [cms].[WebCalls_Queues_Get]()", transaction, false);
        }

        /// <summary>
        /// Adds or edits a web calls queue and returns its id.
        /// </summary>
        public int WebCalls_Queues_Save(string name, int? maxRetries, bool manualStartup = false, SqlTransactionContainer transaction = null)
        {
            var outParam = CreateOutput("@WCQ_QueueId", SqlDbType.Int);
            // Saving by name creates or updates the queue; the id comes back through the output
            // parameter.
            ExecuteStoredProcedure("[cms].[WebCalls_Queues_AddOrEdit]", transaction, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@WCQ_Name", (object)name),
                new SqlParameter("@WCQ_MaxRetries", maxRetries ?? (object)DBNull.Value),
                new SqlParameter("@WCQ_ManualStartup", manualStartup),
                outParam);
            return outParam.GetValue<int>();
        }
 
        #endregion

    }
}
