/*
 * Maps the cms scheduled-task storage to ScheduledTask objects. It reads all tasks, one task, a
 * page of tasks, enabled tasks or recently modified tasks, deletes by id, and saves through a
 * stored procedure. Every read goes through the inherited GetTable helper with the nested
 * ScheduledTaskColumns mapping, which turns column names into ordinals held in int fields, and
 * then through ScheduledTask_GetFromDataRow to build each object. Saving sends the task's id and
 * row version in both directions and copies the new values back onto the object only when the
 * procedure returns 1. Each method takes an optional transaction that it passes unchanged to the
 * helper it calls, so several calls can share one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Microsoft.Data.SqlClient;
using Obrovio.Common.DAL;
using Obrovio.Common.DAL.Paging;

namespace Obrovio.Common.ScheduledTasks.DAL
{
    public class ScheduledTasksDAL : UniformDatabaseAccess<ScheduledTasksDAL>
    {
        /// <summary>
        /// Column names used by the ordinal mapping and the paging column list. StartTrigger,
        /// ScheduleId and TriggerName carry no SCT_ prefix.
        /// </summary>
        public const string Column_SCT_ScheduledTaskId = "SCT_ScheduledTaskId";
        public const string Column_SCT_Name = "SCT_Name";
        public const string Column_SCT_Description = "SCT_Description";
        public const string Column_SCT_DateCreated = "SCT_DateCreated";
        public const string Column_SCT_DateModified = "SCT_DateModified";
        public const string Column_SCT_TaskFactoryType = "SCT_TaskFactoryType";
        public const string Column_SCT_Parameters = "SCT_Parameters";
        public const string Column_SCT_IsEnabled = "SCT_IsEnabled";
        public const string Column_StartTrigger = "StartTrigger";
        public const string Column_ScheduleId = "ScheduleId";
        public const string Column_TriggerName = "TriggerName";
        public const string Column_SCT_Applications = "SCT_Applications";
        public const string Column_SCT_Servers = "SCT_Servers";
        public const string Column_SCT_RowVersion = "SCT_RowVersion";

        #region Data access

        const string spScheduledTasks_Save = @"[cms].[ScheduledTasks_Save]";
        /// <summary>
        /// Passed by reference, together with typeof(ScheduledTask), to
        /// PageRequestParameters_Process when a page filter is built. Because it goes by ref, that
        /// helper can replace this instance field.
        /// </summary>
        private string[] AllowedColumns_ScheduledTask = new string[] { Column_SCT_ScheduledTaskId, Column_SCT_Name, Column_SCT_Description, Column_SCT_DateCreated, Column_SCT_DateModified, Column_SCT_TaskFactoryType, Column_SCT_Parameters, Column_SCT_IsEnabled, Column_StartTrigger, Column_ScheduleId, Column_TriggerName, Column_SCT_Applications, Column_SCT_Servers, Column_SCT_RowVersion};
        /// <summary>
        /// Caches the ordinal of every scheduled-task column so that rows can be read by index
        /// instead of by name.
        /// </summary>
        class ScheduledTaskColumns : ColumnMapping
        {
            public int
                ScheduledTask_SCT_ScheduledTaskId,
                ScheduledTask_SCT_Name,
                ScheduledTask_SCT_Description,
                ScheduledTask_SCT_DateCreated,
                ScheduledTask_SCT_DateModified,
                ScheduledTask_SCT_TaskFactoryType,
                ScheduledTask_SCT_Parameters,
                ScheduledTask_SCT_IsEnabled,
                ScheduledTask_StartTrigger,
                ScheduledTask_ScheduleId,
                ScheduledTask_TriggerName,
                ScheduledTask_SCT_Applications,
                ScheduledTask_SCT_Servers,
                ScheduledTask_SCT_RowVersion;

            public override void InitColumnMapper(SqlDataReader sqlReader, IEnumerable<string> columnNames = null)
            {
                // Called before the lookups below so the base mapping has seen this reader by the
                // time the indexer is used.
                base.InitColumnMapper(sqlReader, columnNames);
                ScheduledTask_SCT_ScheduledTaskId = this[Column_SCT_ScheduledTaskId];
                ScheduledTask_SCT_Name = this[Column_SCT_Name];
                ScheduledTask_SCT_Description = this[Column_SCT_Description];
                ScheduledTask_SCT_DateCreated = this[Column_SCT_DateCreated];
                ScheduledTask_SCT_DateModified = this[Column_SCT_DateModified];
                ScheduledTask_SCT_TaskFactoryType = this[Column_SCT_TaskFactoryType];
                ScheduledTask_SCT_Parameters = this[Column_SCT_Parameters];
                ScheduledTask_SCT_IsEnabled = this[Column_SCT_IsEnabled];
                ScheduledTask_StartTrigger = this[Column_StartTrigger];
                ScheduledTask_ScheduleId = this[Column_ScheduleId];
                ScheduledTask_TriggerName = this[Column_TriggerName];
                ScheduledTask_SCT_Applications = this[Column_SCT_Applications];
                ScheduledTask_SCT_Servers = this[Column_SCT_Servers];
                ScheduledTask_SCT_RowVersion = this[Column_SCT_RowVersion];
            }
        }

        /// <summary>
        /// Returns every row of the ScheduledTasks_Get table-valued function, converted in row
        /// order; ToArray materialises the whole result.
        /// </summary>
        public ScheduledTask[] ScheduledTask_Get(SqlTransactionContainer transaction = null)
        {
            return 
                GetTable<ScheduledTaskColumns>("SELECT * FROM [cms].[ScheduledTasks_Get] ();", transaction).Select(dataRow => ScheduledTask_GetFromDataRow(dataRow))
                .ToArray();
        }

        /// <summary>
        /// Looks up one task through a parameterised table-valued function. FirstOrDefault returns
        /// null when no row matches and ignores any rows after the first.
        /// </summary>
        public ScheduledTask ScheduledTask_GetByScheduledTaskId(int ScheduledTaskId, SqlTransactionContainer transaction = null)
        {
            return
                 GetTable<ScheduledTaskColumns>("SELECT * FROM [cms].[ScheduledTasks_GetByScheduledTaskId] (@SCT_ScheduledTaskId);", transaction,
                        false,
                        parameters: new SqlParameter("@SCT_ScheduledTaskId", ScheduledTaskId)
                    ).Select(dataRow => ScheduledTask_GetFromDataRow(dataRow)).FirstOrDefault();
        }

        /// <summary>
        /// Builds one page. The filter in parameters becomes a WHERE string and its SQL parameters,
        /// which go to the paging procedure together with the page index and size. Each returned
        /// row also carries a total count in Column__TotalCount.
        /// </summary>
        public ViewPage<ScheduledTask> ScheduledTaskPage_Get(PageRequestParameters parameters, SqlTransactionContainer transaction = null)
        {
            var totalCount = 0;
            PageRequestParameters_Process(parameters, ref AllowedColumns_ScheduledTask, typeof(ScheduledTask), out var sqlParamWhereString, out var sqlParamWhereParameters);
            var result = GetTable<ScheduledTaskColumns>("[cms].[ScheduledTasks_Get_WithPaging]", transaction,
                true,
                new SqlParameter(PageIndex, parameters.pageNumber),
                new SqlParameter(PageSize, parameters.pageSize),
                sqlParamWhereString, sqlParamWhereParameters
            ).Select(dataRow =>
            {
                // The total is taken from the first row that has a non-zero value. Because Select
                // is lazy, the total is only filled in when ToArray runs, which is why the
                // ViewPage is built afterwards. An empty page leaves Count at 0.
                if (totalCount == 0) totalCount = dataRow.GetInt32(Column__TotalCount);
                return ScheduledTask_GetFromDataRow(dataRow);
            }).ToArray();

            return new ViewPage<ScheduledTask> { Count = totalCount, PageNumber = parameters.pageNumber, PageSize = parameters.pageSize, Rows = result };
        }


        /// <summary>
        /// A task with no id returns false without a database call.
        /// </summary>
        internal bool ScheduledTask_Delete(ScheduledTask objScheduledTask, SqlTransactionContainer transaction = null)
        {
            if (objScheduledTask.ScheduledTaskId.HasValue)
                return ScheduledTask_Delete(objScheduledTask.ScheduledTaskId.Value, transaction);
            return false;
        }

        internal bool ScheduledTask_Delete(int ScheduledTaskId, SqlTransactionContainer transaction = null)
        {
            var result = ExecuteCommand(@"DELETE FROM [cms].[ScheduledTasks] WHERE [cms].[ScheduledTasks].[SCT_ScheduledTaskId] = @SCT_ScheduledTaskId;", transaction
                , cmd => cmd.ExecuteNonQuery()
                , parameters: new SqlParameter("@SCT_ScheduledTaskId", ScheduledTaskId)
                );

            // ExecuteNonQuery gives the number of affected rows, so deleting an id that no longer
            // exists returns false.
            return result > 0;
        }

        public DalResult ScheduledTask_Save(ScheduledTask objScheduledTask, SqlTransactionContainer transaction = null)
        {
            // Sends the current id, or NULL for a task without one, and receives the id the
            // procedure reports.
            SqlParameter sqlParam_SCT_ScheduledTaskId = new SqlParameter
            {
                ParameterName = "@SCT_ScheduledTaskId",
                Direction = ParameterDirection.InputOutput,
                SqlDbType = SqlDbType.Int,
                Value = objScheduledTask.ScheduledTaskId ?? (object)DBNull.Value,
            };

            // Sends the task's current row version and receives the version after the save.
            SqlParameter sqlParam_SCT_RowVersion = new SqlParameter
            {
                ParameterName = "@SCT_RowVersion",
                Direction = ParameterDirection.InputOutput,
                SqlDbType = SqlDbType.Timestamp,
                Value = objScheduledTask.SCTRowVersion.BinaryValue
            };

            // Output-only XML that DalResult_Extract turns into the returned DalResult.
            SqlParameter sqlParam_CmsResult = new SqlParameter
            {
                ParameterName = CmsResult,
                Direction = ParameterDirection.Output,
                SqlDbType = SqlDbType.Xml
            };


            var spResult = ExecuteStoredProcedure(spScheduledTasks_Save, transaction,
                   sqlParam_SCT_ScheduledTaskId,
                   new SqlParameter("@SCT_Name", objScheduledTask.Name),
                   new SqlParameter("@SCT_Description", objScheduledTask.Description ?? (object)DBNull.Value),
                   new SqlParameter("@SCT_DateCreated", objScheduledTask.DateCreated),
                   new SqlParameter("@SCT_DateModified", objScheduledTask.DateModified),
                   new SqlParameter("@SCT_TaskFactoryType", objScheduledTask.TaskFactoryType),
                   new SqlParameter("@SCT_Parameters", objScheduledTask.Parameters ?? (object)DBNull.Value),
                   new SqlParameter("@SCT_IsEnabled", objScheduledTask.IsEnabled),
                   new SqlParameter("@StartTrigger", objScheduledTask.StartTrigger),
                   new SqlParameter("@ScheduleId", objScheduledTask.ScheduleId ?? (object)DBNull.Value),
                   new SqlParameter("@TriggerName", objScheduledTask.TriggerName ?? (object)DBNull.Value),
                   new SqlParameter("@SCT_Applications", objScheduledTask.Applications ?? (object)DBNull.Value),
                   new SqlParameter("@SCT_Servers", objScheduledTask.Servers ?? (object)DBNull.Value),
                   sqlParam_SCT_RowVersion,
                   sqlParam_CmsResult
                   );
            // The result is extracted whatever the return value, so callers get the procedure's
            // outcome even when the task is not updated.
            DalResult result = DalResult_Extract(spResult, sqlParam_CmsResult);

            // Only a return value of 1 copies the new row version and id onto the task. Any other
            // value leaves the object as it was; for example, a new task keeps a null
            // ScheduledTaskId.
            if (spResult.ReturnValue == 1)
            {
                objScheduledTask.SCTRowVersion = new RowVersion(sqlParam_SCT_RowVersion.Value);
                objScheduledTask.ScheduledTaskId = Convert.ToInt32(sqlParam_SCT_ScheduledTaskId.Value);
            }

            return result;
        }
        /// <summary>
        /// The argument order must match the ScheduledTask constructor. Nullable columns use the
        /// Null-reading getters, StartTrigger is cast from its stored int to StartTriggerType, and
        /// the row version is wrapped from the raw column value.
        /// </summary>
        private ScheduledTask ScheduledTask_GetFromDataRow(RowContainer<ScheduledTaskColumns> dataRow)
        {
            var result = new ScheduledTask(
                   dataRow.GetInt32(dataRow.ColumnMapping.ScheduledTask_SCT_ScheduledTaskId),
                   dataRow.GetString(dataRow.ColumnMapping.ScheduledTask_SCT_Name),
                   dataRow.GetStringNull(dataRow.ColumnMapping.ScheduledTask_SCT_Description),
                   dataRow.GetDateTime(dataRow.ColumnMapping.ScheduledTask_SCT_DateCreated),
                   dataRow.GetDateTime(dataRow.ColumnMapping.ScheduledTask_SCT_DateModified),
                   dataRow.GetString(dataRow.ColumnMapping.ScheduledTask_SCT_TaskFactoryType),
                   dataRow.GetStringNull(dataRow.ColumnMapping.ScheduledTask_SCT_Parameters),
                   dataRow.GetBoolean(dataRow.ColumnMapping.ScheduledTask_SCT_IsEnabled),
                   (StartTriggerType)dataRow.GetInt32(dataRow.ColumnMapping.ScheduledTask_StartTrigger),
                   dataRow.GetInt32Null(dataRow.ColumnMapping.ScheduledTask_ScheduleId),
                   dataRow.GetStringNull(dataRow.ColumnMapping.ScheduledTask_TriggerName),
                   dataRow.GetStringNull(dataRow.ColumnMapping.ScheduledTask_SCT_Applications),
                   dataRow.GetStringNull(dataRow.ColumnMapping.ScheduledTask_SCT_Servers),
                    new RowVersion(dataRow[dataRow.ColumnMapping.ScheduledTask_SCT_RowVersion]));

            return result;
        }

        #endregion

        #region ACL-separated data access

        /// <summary>
        /// Reads the base table directly rather than ScheduledTasks_Get and keeps only rows with
        /// SCT_IsEnabled = 1.
        /// </summary>
        internal List<ScheduledTask> ScheduledTask_GetActive(SqlTransactionContainer transaction = null)
        {
            return GetTable<ScheduledTaskColumns>("SELECT * FROM [cms].[ScheduledTasks] WHERE SCT_IsEnabled = 1;", transaction).AsEnumerable()
                .Select(dataRow => ScheduledTask_GetFromDataRow(dataRow)).ToList();
        }

        /// <summary>
        /// Filters on modification time alone, and the boundary is inclusive: with dateTime at
        /// 10:00, a task modified at exactly 10:00 is returned, whether enabled or not.
        /// </summary>
        internal List<ScheduledTask> ScheduledTask_GetActiveRecentlyModified(DateTime dateTime, SqlTransactionContainer transaction = null)
        {
            return GetTable<ScheduledTaskColumns>("SELECT * FROM [cms].[ScheduledTasks] WHERE SCT_DateModified >= @SCT_DateModified;", transaction,
                    parameters: new SqlParameter("@SCT_DateModified", dateTime)
                ).AsEnumerable()
                .Select(dataRow => ScheduledTask_GetFromDataRow(dataRow)).ToList();
        }


        #endregion
    }
}
