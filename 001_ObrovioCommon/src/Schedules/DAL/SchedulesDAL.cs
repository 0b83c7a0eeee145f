/*
 * Reads and writes schedule rows in the cms schema and maps each row to a Schedule model. Reads go
 * through table-valued functions or a paging procedure. Each returned row passes through
 * Schedule_GetFromDataRow, using column positions cached by the nested ScheduleColumns mapping.
 * Saves call a stored procedure that writes the generated id and new row version back onto the
 * model, and deletes run a direct DELETE by id. Every public method takes an optional transaction
 * container, so several calls can share one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Data.SqlTypes;
using Obrovio.Common.DAL;
using Obrovio.Common.DAL.Paging;
using Obrovio.Common.Schedules.Model;
using Microsoft.Data.SqlClient;

namespace Obrovio.Common.Schedules.DAL
{
    public class SchedulesDAL : UniformDatabaseAccess<SchedulesDAL>
    {
        /// <summary>
        /// Column names shared by the positional mapping below and by AllowedColumns_Schedule, so a
        /// rename here changes both the reader lookups and the paging whitelist.
        /// </summary>
        public const string Column_ScheduleId = "ScheduleId";
        public const string Column_ScheduleType = "ScheduleType";
        public const string Column_StartDate = "StartDate";
        public const string Column_ExpiryDate = "ExpiryDate";
        public const string Column_IsEnabled = "IsEnabled";
        public const string Column_RepeatPeriod = "RepeatPeriod";
        public const string Column_RepeatOnMonday = "RepeatOnMonday";
        public const string Column_RepeatOnTuesday = "RepeatOnTuesday";
        public const string Column_RepeatOnWednesday = "RepeatOnWednesday";
        public const string Column_RepeatOnThursday = "RepeatOnThursday";
        public const string Column_RepeatOnFriday = "RepeatOnFriday";
        public const string Column_RepeatOnSaturday = "RepeatOnSaturday";
        public const string Column_RepeatOnSunday = "RepeatOnSunday";
        public const string Column_RepeatDay = "RepeatDay";
        public const string Column_TimeToDeactivate = "TimeToDeactivate";
        public const string Column_DateCreated = "DateCreated";
        public const string Column_DateModified = "DateModified";
        public const string Column_RowVersion = "RowVersion";

        /// <summary>
        /// Caches the reader position of each schedule column once per result set, so per-row reads
        /// index by int instead of looking up names.
        /// </summary>
        private class ScheduleColumns : ColumnMapping
        {
            public int Schedule_ScheduleId;
            public int Schedule_ScheduleType;
            public int Schedule_StartDate;
            public int Schedule_ExpiryDate;
            public int Schedule_IsEnabled;
            public int Schedule_RepeatPeriod;
            public int Schedule_RepeatOnMonday;
            public int Schedule_RepeatOnTuesday;
            public int Schedule_RepeatOnWednesday;
            public int Schedule_RepeatOnThursday;
            public int Schedule_RepeatOnFriday;
            public int Schedule_RepeatOnSaturday;
            public int Schedule_RepeatOnSunday;
            public int Schedule_RepeatDay;
            public int Schedule_TimeToDeactivate;
            public int Schedule_DateCreated;
            public int Schedule_DateModified;
            public int Schedule_RowVersion;

            /// <summary>
            /// The base call comes first; each field then stores the position the indexer returns
            /// for one of the column-name constants.
            /// </summary>
            public override void InitColumnMapper(Microsoft.Data.SqlClient.SqlDataReader sqlReader, IEnumerable<string> columnNames = null)
            {
                base.InitColumnMapper(sqlReader, columnNames);
                Schedule_ScheduleId = this[Column_ScheduleId];
                Schedule_ScheduleType = this[Column_ScheduleType];
                Schedule_StartDate = this[Column_StartDate];
                Schedule_ExpiryDate = this[Column_ExpiryDate];
                Schedule_IsEnabled = this[Column_IsEnabled];
                Schedule_RepeatPeriod = this[Column_RepeatPeriod];
                Schedule_RepeatOnMonday = this[Column_RepeatOnMonday];
                Schedule_RepeatOnTuesday = this[Column_RepeatOnTuesday];
                Schedule_RepeatOnWednesday = this[Column_RepeatOnWednesday];
                Schedule_RepeatOnThursday = this[Column_RepeatOnThursday];
                Schedule_RepeatOnFriday = this[Column_RepeatOnFriday];
                Schedule_RepeatOnSaturday = this[Column_RepeatOnSaturday];
                Schedule_RepeatOnSunday = this[Column_RepeatOnSunday];
                Schedule_RepeatDay = this[Column_RepeatDay];
                Schedule_TimeToDeactivate = this[Column_TimeToDeactivate];
                Schedule_DateCreated = this[Column_DateCreated];
                Schedule_DateModified = this[Column_DateModified];
                Schedule_RowVersion = this[Column_RowVersion];
            }
        }

        #region Stored Procedures
        /// <summary>
        /// The save procedure used by Schedule_Save; reads use inline SELECTs against functions
        /// instead.
        /// </summary>
        private const string spSchedules_Save = "[cms].[Schedules_Save]";
        #endregion

        #region Schedule
        /// <summary>
        /// Returns every row the Schedules_Get function yields, materialised into an array so the
        /// reader is consumed before returning.
        /// </summary>
        public Schedule[] Schedule_Get(SqlTransactionContainer transaction = null)
        {
            return GetTable<ScheduleColumns>($"SELECT * FROM [cms].[Schedules_Get] ();", transaction: transaction)
                .Select(dataRow => Schedule_GetFromDataRow(dataRow))
                .ToArray();
        }

        /// <summary>
        /// FirstOrDefault makes this return null when the function yields no row for the given id.
        /// </summary>
        public Schedule Schedule_GetByScheduleId(int ScheduleId, SqlTransactionContainer transaction = null)
        {
            return GetTable<ScheduleColumns>($"SELECT * FROM [cms].[Schedules_GetByScheduleId] (@ScheduleId);", transaction,
                parameters: new[] {
                    new SqlParameter("@ScheduleId", ScheduleId)
                    })
                .Select(dataRow => Schedule_GetFromDataRow(dataRow))
                .FirstOrDefault();
        }

        /// <summary>
        /// Builds one page of schedules plus the overall row count that the paging procedure
        /// reports alongside the rows.
        /// </summary>
        public ViewPage<Schedule> SchedulePage_Get(PageRequestParameters parameters, SqlTransactionContainer transaction = null)
        {
            // Stays 0 when the page comes back empty, so an out-of-range page reports Count 0
            // rather than the real total.
            int totalCount = 0;
            // Hands the whitelist of column names and the Schedule type to
            // PageRequestParameters_Process, which produces the order-by and where parameters
            // passed to the procedure below.
            PageRequestParameters_Process(parameters, ref AllowedColumns_Schedule, typeof(Schedule), out SqlParameter orderByParameter, out SqlParameter whereParameter);

            var schedules = GetTable<ScheduleColumns>($"[cms].[Schedules_Get_WithPaging]", transaction, isProcedure: true,
                    parameters: new[] {
                        new SqlParameter(PageIndex, parameters.pageNumber),
                        new SqlParameter(PageSize, parameters.pageSize),
                        orderByParameter,
                        whereParameter,
                    })
                .Select(dataRow =>
                {
                    // The total is read only from the first row; later rows skip the read. The
                    // check relies on a non-zero total, since a total of 0 would be re-read on
                    // each row.
                    if (totalCount == 0)
                        totalCount = dataRow.GetInt32(Column__TotalCount);
                    return Schedule_GetFromDataRow(dataRow);
                })
                .ToArray();

            // PageNumber and PageSize echo the request rather than anything returned by the
            // database.
            return new ViewPage<Schedule>
            {
                Count = totalCount,
                PageNumber = parameters.pageNumber,
                PageSize = parameters.pageSize,
                Rows = schedules
            };
        }

        /// <summary>
        /// A schedule that was never saved has a null ScheduleId, so there is nothing to delete and
        /// false is returned without touching the database.
        /// </summary>
        internal bool Schedule_Delete(Schedule objSchedule, SqlTransactionContainer transaction = null)
        {
            if (objSchedule.ScheduleId != null)
                return Schedule_Delete(objSchedule.ScheduleId.Value, transaction);
            return false;
        }

        /// <summary>
        /// Deletes straight from the table by id, bypassing any stored procedure.
        /// </summary>
        internal bool Schedule_Delete(int ScheduleId, SqlTransactionContainer transaction = null)
        {
            var affectedRows = ExecuteCommand(
                $"DELETE FROM [cms].[Schedules] WHERE [cms].[Schedules].[ScheduleId] = @ScheduleId;", transaction,
                (Microsoft.Data.SqlClient.SqlCommand cmd) => cmd.ExecuteNonQuery(),
                new SqlParameter("@ScheduleId", ScheduleId)
                );

            // True only when at least one row was removed; an id that does not exist yields false
            // rather than an error.
            return (affectedRows > 0);
        }

        /// <summary>
        /// Sends every schedule field to the save procedure. A null ScheduleId goes as DBNull, and
        /// on success the generated id and new RowVersion are copied back onto objSchedule, so
        /// callers see the stored state without re-reading.
        /// </summary>
        public DalResult Schedule_Save(Schedule objSchedule, SqlTransactionContainer transaction = null)
        {
            // InputOutput - Need to set if RowVersion and ScheduleId was changed (not on .Add)
            SqlParameter parameter__ScheduleId = new SqlParameter
            {
                ParameterName = "@ScheduleId",
                Direction = ParameterDirection.InputOutput,
                SqlDbType = SqlDbType.Int,
                Value = objSchedule.ScheduleId.HasValue ? (object)objSchedule.ScheduleId.Value : DBNull.Value
            };

            // InputOutput - Need to set RowVersion after save.
            SqlParameter parameter__RowVersion = new SqlParameter
            {
                ParameterName = "@RowVersion",
                Direction = ParameterDirection.InputOutput,
                SqlDbType = SqlDbType.Timestamp,
                Value = objSchedule.RowVersion.BinaryValue
            };

            // Output-only XML slot that the procedure fills; DalResult_Extract reads it to build
            // the returned result.
            SqlParameter parameter__CmsResult = new SqlParameter
            {
                ParameterName = CmsResult,
                Direction = ParameterDirection.Output,
				SqlDbType = SqlDbType.Xml
            };

            // Nullable model fields are boxed and coalesced to DBNull.Value, because a plain null
            // parameter value would not be sent as SQL NULL. StartDate, IsEnabled, DateCreated and
            // DateModified are passed without this.
            DatabaseAccess.SpReturn __result = ExecuteStoredProcedure(spSchedules_Save, transaction,
                parameter__ScheduleId,
                new SqlParameter("@ScheduleType", objSchedule.ScheduleType),
                new SqlParameter("@StartDate", objSchedule.StartDate),
                new SqlParameter("@ExpiryDate", (object)objSchedule.ExpiryDate ?? DBNull.Value),
                new SqlParameter("@IsEnabled", objSchedule.IsEnabled),
                new SqlParameter("@RepeatPeriod", (object)objSchedule.RepeatPeriod ?? DBNull.Value),
                new SqlParameter("@RepeatOnMonday", (object)objSchedule.RepeatOnMonday ?? DBNull.Value),
                new SqlParameter("@RepeatOnTuesday", (object)objSchedule.RepeatOnTuesday ?? DBNull.Value),
                new SqlParameter("@RepeatOnWednesday", (object)objSchedule.RepeatOnWednesday ?? DBNull.Value),
                new SqlParameter("@RepeatOnThursday", (object)objSchedule.RepeatOnThursday ?? DBNull.Value),
                new SqlParameter("@RepeatOnFriday", (object)objSchedule.RepeatOnFriday ?? DBNull.Value),
                new SqlParameter("@RepeatOnSaturday", (object)objSchedule.RepeatOnSaturday ?? DBNull.Value),
                new SqlParameter("@RepeatOnSunday", (object)objSchedule.RepeatOnSunday ?? DBNull.Value),
                new SqlParameter("@RepeatDay", (object)objSchedule.RepeatDay ?? DBNull.Value),
                new SqlParameter("@TimeToDeactivate", (object)objSchedule.TimeToDeactivate ?? DBNull.Value),
                new SqlParameter("@DateCreated", objSchedule.DateCreated),
                new SqlParameter("@DateModified", objSchedule.DateModified),
                parameter__RowVersion,
                parameter__CmsResult
            );

            // Extraction happens whether or not the save succeeded, so the caller always gets the
            // procedure's result, including on failure.
            DalResult dalResult = DalResult_Extract(__result, parameter__CmsResult);

            // Any return value other than 1 leaves objSchedule untouched, keeping its old id and
            // row version.
            if (__result.ReturnValue == 1) // Success
            {
                // For an insert, the output parameters now hold the id and row version assigned by
                // the database; for an update, they hold the same id and the refreshed version.
                objSchedule.RowVersion = new RowVersion(parameter__RowVersion.Value);
                objSchedule.ScheduleId = Convert.ToInt32(parameter__ScheduleId.Value);
            }

            return dalResult;
        }

        /// <summary>
        /// Builds a Schedule from one row, choosing the nullable getters for columns that may be
        /// NULL. The argument order must match the Schedule constructor's parameter order.
        /// </summary>
        private Schedule Schedule_GetFromDataRow(RowContainer<ScheduleColumns> dataRow)
        {
            // ScheduleType is stored as text and parsed case-insensitively into ScheduleTypeEnum;
            // a value that matches no enum name makes Enum.Parse throw, failing the whole read.
            return new Schedule(
                dataRow.GetInt32(dataRow.ColumnMapping.Schedule_ScheduleId),
                (ScheduleTypeEnum)Enum.Parse(typeof(ScheduleTypeEnum), dataRow.GetString(dataRow.ColumnMapping.Schedule_ScheduleType), ignoreCase: true),
                dataRow.GetDateTime(dataRow.ColumnMapping.Schedule_StartDate),
                dataRow.GetDateTimeNull(dataRow.ColumnMapping.Schedule_ExpiryDate),
                dataRow.GetBoolean(dataRow.ColumnMapping.Schedule_IsEnabled),
                dataRow.GetInt32Null(dataRow.ColumnMapping.Schedule_RepeatPeriod),
                dataRow.GetBooleanNull(dataRow.ColumnMapping.Schedule_RepeatOnMonday),
                dataRow.GetBooleanNull(dataRow.ColumnMapping.Schedule_RepeatOnTuesday),
                dataRow.GetBooleanNull(dataRow.ColumnMapping.Schedule_RepeatOnWednesday),
                dataRow.GetBooleanNull(dataRow.ColumnMapping.Schedule_RepeatOnThursday),
                dataRow.GetBooleanNull(dataRow.ColumnMapping.Schedule_RepeatOnFriday),
                dataRow.GetBooleanNull(dataRow.ColumnMapping.Schedule_RepeatOnSaturday),
                dataRow.GetBooleanNull(dataRow.ColumnMapping.Schedule_RepeatOnSunday),
                dataRow.GetInt32Null(dataRow.ColumnMapping.Schedule_RepeatDay),
                dataRow.GetInt32Null(dataRow.ColumnMapping.Schedule_TimeToDeactivate),
                dataRow.GetDateTime(dataRow.ColumnMapping.Schedule_DateCreated),
                dataRow.GetDateTime(dataRow.ColumnMapping.Schedule_DateModified),
                _rowVersion: new RowVersion(dataRow[dataRow.ColumnMapping.Schedule_RowVersion])
                );
        }
        #endregion

        /// <summary>
        /// Wraps the ids in an Ids root with one XmlId child per value; ids 3 and 7 give an Ids
        /// element holding two children with the texts 3 and 7. An empty sequence gives an empty
        /// Ids element.
        /// </summary>
        private XElement Xml_GetIds(IEnumerable<int> ids)
        {
            return new XElement("Ids",
                        ids.Select(i => new XElement(XmlId, i))
                    );
        }

        /// <summary>
        /// Passes the whole id list as one XML parameter rather than one SQL parameter per id, so
        /// the statement text stays fixed whatever the number of ids.
        /// </summary>
        public IEnumerable<Schedule> Schedules_GetByIds(IEnumerable<int> scheduleIds, SqlTransactionContainer transaction = null)
        {
            var xml_Ids = Xml_GetIds(scheduleIds);

            // The XElement is streamed through its reader into SqlXml instead of being serialised
            // to a string first.
            var param__xml_Ids = new SqlParameter
            {
                ParameterName = "@SchedulesIds",
                Direction = ParameterDirection.Input,
                SqlDbType = SqlDbType.Xml,
                Value = new SqlXml(xml_Ids.CreateReader())
            };

            // ToArray forces the rows to be read here, so the returned sequence does not depend on
            // the reader staying open.
            IEnumerable<Schedule> schedules =
                GetTable<ScheduleColumns>($"SELECT * FROM [cms].[Schedules_GetByIds] (@SchedulesIds);", transaction, parameters: param__xml_Ids)
                .AsEnumerable()
                .Select(dataRow => Schedule_GetFromDataRow(dataRow))
                .ToArray();
            // The result holds only the schedules the function finds; ids with no matching row are
            // silently absent.
            return schedules;
        }

        /// <summary>
        /// Whitelist of column names handed by reference to PageRequestParameters_Process for
        /// paging. It lists all 18 column constants, including RowVersion.
        /// </summary>
        string[] AllowedColumns_Schedule = {
            Column_ScheduleId,
            Column_ScheduleType,
            Column_StartDate,
            Column_ExpiryDate,
            Column_IsEnabled,
            Column_RepeatPeriod,
            Column_RepeatOnMonday,
            Column_RepeatOnTuesday,
            Column_RepeatOnWednesday,
            Column_RepeatOnThursday,
            Column_RepeatOnFriday,
            Column_RepeatOnSaturday,
            Column_RepeatOnSunday,
            Column_RepeatDay,
            Column_TimeToDeactivate,
            Column_DateCreated,
            Column_DateModified,
            Column_RowVersion,
        };
    }
}
