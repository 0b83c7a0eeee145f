/*
 * Loads rows of the [cms].[Tasks] table as Task objects and writes them back through the
 * [cms].[Tasks_Save] stored procedure. Every read goes through the inherited GetDataTable, either
 * as inline SQL text or by procedure name, and each returned DataRow is turned into a Task by
 * Task_GetFromDataRow. Task_Save sends each value as a parameter and, when the procedure reports
 * success, copies the id from the input/output parameter back onto the Task. The paged query
 * checks caller-supplied column names against a fixed list before they reach the database, and
 * takes the total row count from the first returned row.
 */
using Microsoft.Data.SqlClient;
using Obrovio.Common.DAL;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;

namespace Obrovio.Common.Tasks.DAL
{
    /// <summary>
    /// TasksDAL generated Data Access class.
    /// </summary>
    public class TasksDAL : UniformDatabaseAccess<TasksDAL>
    {
        private const string At = "@";
        /// <summary>
        /// Return value of [cms].[Tasks_Save] that Task_Save treats as success; any other value
        /// makes the save report false.
        /// </summary>
        private const int Result_Ok = 1;
        private const string spTasks_Save = "[cms].[Tasks_Save]";
        /// <summary>
        /// Column holding the total row count across all pages, read by Task_GetPageParentOrChild
        /// from the first row of a paged result.
        /// </summary>
        private const string Column__TotalCount = "_TotalCount";

        /// <summary>
        /// Empty or null means the inherited connection string name is used; otherwise it names an
        /// entry in the application configuration.
        /// </summary>
        private string connectionStringName;

        /// <summary>
        /// A name given at construction is checked on every read, not in the constructor. If the
        /// entry is missing or its connection string is empty, an exception is thrown rather than
        /// falling back to the base name.
        /// </summary>
        public override string ConnectionStringName
        {
            get
            {
                if (!string.IsNullOrEmpty(connectionStringName))
                {
                    if (ConfigurationManager.ConnectionStrings[connectionStringName] is ConnectionStringSettings connectionString && !string.IsNullOrEmpty(connectionString.ConnectionString))
                    {
                        return connectionStringName;
                    }
                    else
                    {
                        throw new Exception($"Connection string '{connectionStringName}' not found.");
                    }
                }
                else
                {
                    return base.ConnectionStringName;
                }
            }
        }

        /// <summary>
        /// Allowed list for the paged query's sort and filter columns. Callers pass names without
        /// the prefix: sortColumn "Name" becomes "TAS_Name" and passes, while "TAS_Name" becomes
        /// "TAS_TAS_Name" and is rejected.
        /// </summary>
        private string[] AllowedColumns_Task = new[] { Column_TAS_TaskId, Column_TAS_ParentTaskId, Column_TAS_GroupName, Column_TAS_DateCreated, Column_TAS_Name, Column_TAS_Parameters, Column_TAS_IsCompleted, Column_TAS_DateCompleted, Column_TAS_Result, Column_TAS_ResultCode, Column_TAS_Results, Column_TAS_TaskFactoryType, Column_TAS_DateModified, Column_AUD_AuditEntryId, Column_TAS_OriginatingServerName, Column_TAS_TimeTaken, Column_TAS_TotalResult, Column_TAS_TotalResultCode, Column_TAS_TotalResults, Column_TAS_TotalTimeTaken, Column_TAS_TotalDateCompleted };

        #region Column Names
        private const string Column_TAS_TaskId = "TAS_TaskId";
        private const string Column_TAS_ParentTaskId = "TAS_ParentTaskId";
        private const string Column_TAS_GroupName = "TAS_GroupName";
        private const string Column_TAS_DateCreated = "TAS_DateCreated";
        private const string Column_TAS_Name = "TAS_Name";
        private const string Column_TAS_Parameters = "TAS_Parameters";
        private const string Column_TAS_IsCompleted = "TAS_IsCompleted";
        private const string Column_TAS_DateCompleted = "TAS_DateCompleted";
        private const string Column_TAS_Result = "TAS_Result";
        private const string Column_TAS_ResultCode = "TAS_ResultCode";
        private const string Column_TAS_Results = "TAS_Results";
        private const string Column_TAS_TaskFactoryType = "TAS_TaskFactoryType";
        private const string Column_TAS_DateModified = "TAS_DateModified";
        private const string Column_AUD_AuditEntryId = "AUD_AuditEntryId";
        private const string Column_TAS_OriginatingServerName = "TAS_OriginatingServerName";
        private const string Column_TAS_TimeTaken = "TAS_TimeTaken";
        private const string Column_TAS_TotalResult = "TAS_TotalResult";
        private const string Column_TAS_TotalResultCode = "TAS_TotalResultCode";
        private const string Column_TAS_TotalResults = "TAS_TotalResults";
        private const string Column_TAS_TotalTimeTaken = "TAS_TotalTimeTaken";
        private const string Column_TAS_TotalDateCompleted = "TAS_TotalDateCompleted";
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public TasksDAL()
        {
            // An empty name makes ConnectionStringName return the base class value.
            connectionStringName = string.Empty;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public TasksDAL(string connectionStringName)
        {
            // Not validated here, and null behaves like empty, since the property tests it with
            // IsNullOrEmpty.
            this.connectionStringName = connectionStringName;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Get a new Task object from a given DataRow.
        /// </summary>
        private Task Task_GetFromDataRow(DataRow dataRow)
        {
            // Nullable numeric, bool, date and Guid columns become null on DBNull, but nullable
            // text columns become string.Empty. A NULL group name therefore reads back as "", and
            // Task_Save later writes "" rather than NULL, because its ?? only replaces null.
            // TaskId, DateCreated and IsCompleted are converted without a null check, so a DBNull
            // in any of them throws.
            return new Task(
                _taskId: Convert.ToInt64(dataRow[Column_TAS_TaskId]),
                _parentTaskId: dataRow.IsNull(Column_TAS_ParentTaskId) ? default(long?) : Convert.ToInt64(dataRow[Column_TAS_ParentTaskId]),
                _groupName: dataRow.IsNull(Column_TAS_GroupName) ? string.Empty : dataRow[Column_TAS_GroupName].ToString(),
                _dateCreated: (DateTime)dataRow[Column_TAS_DateCreated],
                _name: dataRow[Column_TAS_Name].ToString(),
                _parameters: dataRow.IsNull(Column_TAS_Parameters) ? string.Empty : dataRow[Column_TAS_Parameters].ToString(),
                _isCompleted: Convert.ToBoolean(dataRow[Column_TAS_IsCompleted]),
                _dateCompleted: dataRow.IsNull(Column_TAS_DateCompleted) ? default(DateTime?) : (DateTime)dataRow[Column_TAS_DateCompleted],
                _result: dataRow.IsNull(Column_TAS_Result) ? default(bool?) : Convert.ToBoolean(dataRow[Column_TAS_Result]),
                _resultCode: dataRow.IsNull(Column_TAS_ResultCode) ? default(int?) : Convert.ToInt32(dataRow[Column_TAS_ResultCode]),
                _results: dataRow.IsNull(Column_TAS_Results) ? string.Empty : dataRow[Column_TAS_Results].ToString(),
                _taskFactoryType: dataRow[Column_TAS_TaskFactoryType].ToString(),
                _dateModified: dataRow.IsNull(Column_TAS_DateModified) ? default(DateTime?) : (DateTime)dataRow[Column_TAS_DateModified],
                _auditEntryId: dataRow.IsNull(Column_AUD_AuditEntryId) ? default(Guid?) : (Guid)dataRow[Column_AUD_AuditEntryId],
                _originatingServerName: dataRow[Column_TAS_OriginatingServerName].ToString(),
                _timeTaken: dataRow.IsNull(Column_TAS_TimeTaken) ? default(int?) : Convert.ToInt32(dataRow[Column_TAS_TimeTaken]),
                _totalResult: dataRow.IsNull(Column_TAS_TotalResult) ? default(bool?) : Convert.ToBoolean(dataRow[Column_TAS_TotalResult]),
                _totalResultCode: dataRow.IsNull(Column_TAS_TotalResultCode) ? default(int?) : Convert.ToInt32(dataRow[Column_TAS_TotalResultCode]),
                _totalResults: dataRow.IsNull(Column_TAS_TotalResults) ? string.Empty : dataRow[Column_TAS_TotalResults].ToString(),
                _totalTimeTaken: dataRow.IsNull(Column_TAS_TotalTimeTaken) ? default(int?) : Convert.ToInt32(dataRow[Column_TAS_TotalTimeTaken]),
                _totalDateCompleted: dataRow.IsNull(Column_TAS_TotalDateCompleted) ? default(DateTime?) : (DateTime)dataRow[Column_TAS_TotalDateCompleted]
            );
        }

        /// <summary>
        /// Get all Task objects from the database.
        /// </summary>
        public List<Task> Task_Get()
        {
            // Reads the whole table with no filter or ordering. The false flag goes with inline
            // SQL text here, while the paged query passes true together with a procedure name.
            var results = GetDataTable("SELECT * FROM [cms].[Tasks];", false, null);
            return results.AsEnumerable().Select(dataRow => Task_GetFromDataRow(dataRow)).ToList();
        }

        /// <summary>
        /// Get the Task object matching the given criteria.
        /// </summary>
        public Task Task_GetByTaskId(long TaskId)
        {
            var results = GetDataTable("SELECT * FROM [cms].[Tasks] WHERE [cms].[Tasks].[TAS_TaskId] = @TAS_TaskId;",false,
                new SqlParameter("@TAS_TaskId", TaskId));
            // Returns null when no row has the given id.
            return results.AsEnumerable().Select(dataRow => Task_GetFromDataRow(dataRow)).FirstOrDefault();
        }

        /// <summary>
        /// Insert or update a Task object.
        /// </summary>
        public bool Task_Save(Task objTask, SqlTransactionContainer transaction = null)
        {
            // Serves as both input and output. A null TaskId is sent as DBNull, otherwise the
            // existing id is sent, and after the call the parameter holds the id that the
            // procedure wrote back.
            var spReturnValue = new SqlParameter
            {
                ParameterName = "@TAS_TaskId",
                Direction = ParameterDirection.InputOutput,
                SqlDbType = SqlDbType.BigInt,
                Value = (objTask.TaskId == null) ? (object)DBNull.Value : (long)objTask.TaskId
            };
            // Nullable values are sent as DBNull when null. Name, TaskFactoryType,
            // OriginatingServerName and DateCreated are passed as they are.
            var result =
                ExecuteStoredProcedure(spTasks_Save,
                    transaction,
                    spReturnValue,
                    new SqlParameter("@TAS_ParentTaskId", objTask.ParentTaskId ?? (object)DBNull.Value),
                    new SqlParameter("@TAS_GroupName", objTask.GroupName ?? (object)DBNull.Value),
                    new SqlParameter("@TAS_DateCreated", objTask.DateCreated),
                    new SqlParameter("@TAS_Name", objTask.Name),
                    new SqlParameter("@TAS_Parameters", objTask.Parameters ?? (object)DBNull.Value),
                    new SqlParameter("@TAS_IsCompleted", objTask.IsCompleted),
                    new SqlParameter("@TAS_DateCompleted", objTask.DateCompleted ?? (object)DBNull.Value),
                    new SqlParameter("@TAS_Result", objTask.Result ?? (object)DBNull.Value),
                    new SqlParameter("@TAS_ResultCode", objTask.ResultCode ?? (object)DBNull.Value),
                    new SqlParameter("@TAS_Results", objTask.Results ?? (object)DBNull.Value),
                    new SqlParameter("@TAS_TaskFactoryType", objTask.TaskFactoryType),
                    new SqlParameter("@TAS_DateModified", objTask.DateModified ?? (object)DBNull.Value),
                    new SqlParameter("@AUD_AuditEntryId", objTask.AuditEntryId ?? (object)DBNull.Value),
                    new SqlParameter("@TAS_OriginatingServerName", objTask.OriginatingServerName),
                    new SqlParameter("@TAS_TimeTaken", objTask.TimeTaken ?? (object)DBNull.Value),
                    new SqlParameter("@TAS_TotalResult", objTask.TotalResult ?? (object)DBNull.Value),
                    new SqlParameter("@TAS_TotalResultCode", objTask.TotalResultCode ?? (object)DBNull.Value),
                    new SqlParameter("@TAS_TotalResults", objTask.TotalResults ?? (object)DBNull.Value),
                    new SqlParameter("@TAS_TotalTimeTaken", objTask.TotalTimeTaken ?? (object)DBNull.Value),
                    new SqlParameter("@TAS_TotalDateCompleted", objTask.TotalDateCompleted ?? (object)DBNull.Value)
                    );
            // Only a return value of exactly 1 copies the id back. On any other value TaskId is
            // left unchanged and false is returned, so callers must check the result.
            if (result.ReturnValue == Result_Ok)
            {
                objTask.TaskId = Convert.ToInt64(spReturnValue.Value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the child Task objects of the given parent task.
        /// </summary>
        public Task[] Task_GetByParentTaskId(long TaskId, bool? desc)
        {
            // A null desc is treated as false, giving ascending id order. Only the fixed " desc"
            // text is ever appended, so no caller text is joined into the SQL.
            var results = GetDataTable("SELECT * FROM [cms].[Tasks] WHERE [cms].[Tasks].[TAS_ParentTaskId] = @TAS_ParentTaskId ORDER BY [TAS_TaskId]" + ((desc ?? false) ? " desc;" : ";"), false,
                new SqlParameter("@TAS_ParentTaskId", TaskId));
            return results.AsEnumerable().Select(dataRow => Task_GetFromDataRow(dataRow)).ToArray();
        }

        /// <summary>
        /// Get the Task objects with the given name.
        /// </summary>
        public Task[] Task_GetByName(string name)
        {
            // Exact match on name; more than one task can share a name, hence the array.
            var results = GetDataTable("SELECT * FROM [cms].[Tasks] WHERE [cms].[Tasks].[TAS_Name] = @TAS_Name;",false,
                new SqlParameter("@TAS_Name", name));
            return results.AsEnumerable().Select(dataRow => Task_GetFromDataRow(dataRow)).ToArray();
        }

        /// <summary>
        /// Get the Task objects that have no parent task.
        /// </summary>
        public Task[] Task_GetWithoutParents(bool? desc)
        {
            // Uses IS NULL because in SQL a comparison with NULL using = matches no rows.
            var results = GetDataTable("SELECT * FROM [cms].[Tasks] WHERE [cms].[Tasks].[TAS_ParentTaskId] is null ORDER BY [TAS_TaskId]" + ((desc ?? false) ? " desc;" : ";"));
            return results.AsEnumerable().Select(dataRow => Task_GetFromDataRow(dataRow)).ToArray();
        }

        /// <summary>
        /// Get the child Task objects of the given parent task,
        /// or the tasks without a parent if no id is given.
        /// </summary>
        public Task[] Task_GetByParentTaskId(long? TaskId, bool? desc)
        {
            // A null id selects the root tasks, meaning those with no parent.
            if (TaskId == null)
            {
                return Task_GetWithoutParents(desc);
            } else
            {
                // The cast to long selects the non-nullable overload; passing the long? unchanged
                // would call this same method again without end.
                return Task_GetByParentTaskId((long)TaskId, desc);
            }
        }

        /// <summary>
        /// Get the Task objects that have child tasks.
        /// </summary>
        public Task[] Task_GetWhereHasChildren(bool? desc)
        {
            // Returns the tasks whose id appears as some row's parent id. Each parent appears once
            // even if it has several children, because IN tests membership rather than joining.
            var results = GetDataTable("SELECT * FROM [cms].[Tasks] WHERE [TAS_TaskId] IN (SELECT TAS_ParentTaskId FROM [cms].[Tasks] WHERE TAS_ParentTaskId IS NOT NULL) ORDER BY [TAS_TaskId]" + ((desc ?? false) ? " desc;" : ";"));
            return results.AsEnumerable().Select(dataRow => Task_GetFromDataRow(dataRow)).ToArray();
        }

        /// <summary>
        /// Get parent or child tasks(s)
        /// depending on given id being NULL or not.
        /// </summary>
        public Task[] Task_GetParentOrChild(long? parentTaskId, bool? desc)
        {
            // The nullable id goes to the table-valued function [cms].[Tasks_Get] as DBNull when
            // null. Which rows come back for each case is decided inside that function.
            var results = GetDataTable("SELECT * FROM [cms].[Tasks_Get](@TAS_ParentTaskId) ORDER BY [TAS_TaskId]" + ((desc ?? false) ? " desc;" : ";"), false, 
                new SqlParameter("@TAS_ParentTaskId", parentTaskId ?? (object)DBNull.Value));
            return results.AsEnumerable().Select(dataRow => Task_GetFromDataRow(dataRow)).ToArray();
        }

        /// <summary>
        /// Get a page of parent or child tasks(s)
        /// depending on given id being NULL or not.
        /// </summary>
        public Task_ForListPage Task_GetPageParentOrChild(long? parentTaskId, int pageNumber, int pageSize, string sortColumn, SortOrder sortOrder, string filterColumn, string filterValue, string taskName)
        {
            // Stays 0 when the page is empty, so Count is 0 in that case.
            int totalCount = 0;

            // Check for a valid sort column.
            if (!string.IsNullOrEmpty(sortColumn) && !AllowedColumns_Task.Contains("TAS_" + sortColumn))
            {
                throw new ArgumentOutOfRangeException("sortColumn", "Invalid sort column: " + sortColumn);
            }

            // Check for a valid filter column.
            if (!string.IsNullOrEmpty(filterColumn) && !AllowedColumns_Task.Contains("TAS_" + filterColumn))
            {
                throw new ArgumentOutOfRangeException("filterColumn", "Invalid filter column: " + filterColumn);
            }

            // Check for a valid page size.
            if (pageSize > 500)
            {
                throw new ArgumentOutOfRangeException("pageSize", Exception_ExceededMaxPageSize + pageSize.ToString());
            }

            // SortDir receives the enum member's name as text, and empty filter values and task
            // names are sent as DBNull. PageIndex, PageSize and Exception_ExceededMaxPageSize come
            // from the base class.
            var results = GetDataTable("[cms].[Tasks_Get_WithFilterAndPaging]", true,
                new SqlParameter("@ParentTaskId", parentTaskId ?? (object)DBNull.Value),
                new SqlParameter(PageIndex, pageNumber),
                new SqlParameter(PageSize, pageSize),
                new SqlParameter("@SortColumn", (!string.IsNullOrEmpty(sortColumn)) ? ("TAS_" + sortColumn) : (object)DBNull.Value),
                new SqlParameter("@SortDir", sortOrder.ToString()),
                new SqlParameter("@FilterColumn", (!string.IsNullOrEmpty(filterColumn)) ? ("TAS_" + filterColumn) : (object)DBNull.Value),
                new SqlParameter("@FilterValue", (!string.IsNullOrEmpty(filterValue)) ? (object)filterValue.ToString() : DBNull.Value),
                new SqlParameter("@TaskName", (!string.IsNullOrEmpty(taskName)) ? (object)taskName.ToString() : DBNull.Value)
                );
            // The lambda sets the captured totalCount as a side effect. ToArray runs it at once,
            // which is what makes totalCount hold its value by the time the result object is built
            // below.
            var rows = results.AsEnumerable().Select(dataRow =>
                {
                    // Read from the first row and kept; it is read again on later rows only while
                    // it is still 0.
                    if (totalCount == 0) totalCount = Convert.ToInt32(dataRow[Column__TotalCount]);
                    return Task_GetFromDataRow(dataRow);
                }).ToArray();
            // Count is the total across all pages as reported by the procedure, not rows.Length.
            // For example, a total of 53 with pageSize 20 gives Count 53 and at most 20 Rows.
            return new Task_ForListPage()
            {
                Count = totalCount,
                PageNumber = pageNumber,
                Rows = rows
            };
        }

        #endregion
    }
}
