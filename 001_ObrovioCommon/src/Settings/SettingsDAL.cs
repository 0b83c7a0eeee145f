/*
 * Reads and writes rows of the Settings table through the query helpers inherited from
 * DatabaseAccess, with each call running one parameterized SQL statement. Reads come back as
 * DataTables. Writes report success as whether at least one row was affected. A setting row is
 * identified by name plus scope, and it keeps its value in one of five typed columns (SET_Int,
 * SET_Double, SET_DateTime, SET_String, SET_Boolean). SET_DateType records which of those columns
 * is in use. Insert overloads set that marker from the overload chosen, while update overloads
 * only overwrite their own typed column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using Obrovio.Common.DAL;

namespace Obrovio.Common.Settings
{
    public class SettingsDAL : DatabaseAccess
    {
        #region Private DAL methods

        /// <summary>
        /// Returns every row whose SET_Date is strictly later than changedSince, so a row stamped
        /// exactly at changedSince is left out. DateTime.MinValue is swapped for 1900-01-01 before
        /// binding. That means the "everything" request still filters, and rows with a null
        /// SET_Date or one at or before 1900-01-01 never appear. Rows are sorted by scope name in
        /// descending string order.
        /// </summary>
        internal DataTable RefreshSettings(DateTime changedSince)
        {
            var commandText = "SELECT [SET_Name],[SET_Scope],[SET_Description],[SET_Date],[SET_DateType],[SET_Int],[SET_Double],[SET_DateTime],[SET_String],[SET_Boolean],[SET_ScopeType] FROM [dbo].[Settings] WHERE [SET_Date] > @Date ORDER BY [SET_Scope] DESC";

            var parameters = new List<SqlParameter>
            {
                new SqlParameter("@Date", changedSince == DateTime.MinValue ? new DateTime(1900, 1, 1) :  changedSince)
            };

            var result = GetDataTable(commandText, false, parameters.ToArray());
            return result;
        }

        /// <summary>
        /// Loads the full table by passing DateTime.MinValue to RefreshSettings, so it inherits
        /// that method's 1900-01-01 cutoff.
        /// </summary>
        public DataTable GetAllSettings()
        {
            var result = RefreshSettings(DateTime.MinValue);
            return result;
        }

        /// <summary>
        /// Matches on name and scope together. Every row sharing that pair is updated, and false
        /// comes back when none matches. An empty or null description is written as DB NULL,
        /// replacing any existing text. SET_DateType is not touched, so the Int32 column is written
        /// even if the row was created with another type.
        /// </summary>
        internal bool UpdateSetting(string name, string scope, string description, DateTime dtChanged, Int32 value)
        {
            const string commandText = "UPDATE [dbo].[Settings] SET [SET_Description] = @Description,[SET_Date] = @Date,[SET_Int] = @Value WHERE SET_Name = @Name AND SET_Scope = @Scope";
            var result = ExecuteCommand(commandText, cmd => cmd.ExecuteNonQuery(), 
                new SqlParameter("@Description", (!string.IsNullOrEmpty(description) ? description : (object)System.DBNull.Value)),
                new SqlParameter("@Date", dtChanged), new SqlParameter("@Value", value), new SqlParameter("@Scope", scope), new SqlParameter("@Name", name));

            return result > 0;
        }

        /// <summary>
        /// Same rules as the Int32 update, except the value lands in SET_Double.
        /// </summary>
        internal bool UpdateSetting(string name, string scope, string description, DateTime dtChanged, Double value)
        {
            const string commandText = "UPDATE [dbo].[Settings] SET [SET_Description] = @Description,[SET_Date] = @Date,[SET_Double] = @Value WHERE SET_Name = @Name AND SET_Scope = @Scope";
            var result = ExecuteCommand(commandText, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@Description", (!string.IsNullOrEmpty(description) ? description : (object)System.DBNull.Value)),
                new SqlParameter("@Date", dtChanged), new SqlParameter("@Value", value), new SqlParameter("@Scope", scope), new SqlParameter("@Name", name));

            return result > 0;
        }

        /// <summary>
        /// Same rules as the Int32 update, except the value lands in SET_DateTime. The dtChanged
        /// stamp and the stored value are separate parameters.
        /// </summary>
        internal bool UpdateSetting(string name, string scope, string description, DateTime dtChanged, DateTime value)
        {
            const string commandText = "UPDATE [dbo].[Settings] SET [SET_Description] = @Description,[SET_Date] = @Date,[SET_DateTime] = @Value WHERE SET_Name = @Name AND SET_Scope = @Scope";
            var result = ExecuteCommand(commandText, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@Description", (!string.IsNullOrEmpty(description) ? description : (object)System.DBNull.Value)),
                new SqlParameter("@Date", dtChanged), new SqlParameter("@Value", value), new SqlParameter("@Scope", scope), new SqlParameter("@Name", name));

            return result > 0;
        }

        /// <summary>
        /// Same rules as the Int32 update, except the value lands in SET_String.
        /// </summary>
        internal bool UpdateSetting(string name, string scope, string description, DateTime dtChanged, string value)
        {
            const string commandText = "UPDATE [dbo].[Settings] SET [SET_Description] = @Description,[SET_Date] = @Date,[SET_String] = @Value WHERE SET_Name = @Name AND SET_Scope = @Scope";
            var result = ExecuteCommand(commandText, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@Description", (!string.IsNullOrEmpty(description) ? description : (object)System.DBNull.Value)),
                new SqlParameter("@Date", dtChanged), new SqlParameter("@Value", value), new SqlParameter("@Scope", scope), new SqlParameter("@Name", name));

            return result > 0;
        }

        /// <summary>
        /// Same rules as the Int32 update, except the value lands in SET_Boolean.
        /// </summary>
        internal bool UpdateSetting(string name, string scope, string description, DateTime dtChanged, bool value)
        {
            const string commandText = "UPDATE [dbo].[Settings] SET [SET_Description] = @Description,[SET_Date] = @Date,[SET_Boolean] = @Value WHERE SET_Name = @Name AND SET_Scope = @Scope";
            var result = ExecuteCommand(commandText, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@Description", (!string.IsNullOrEmpty(description) ? description : (object)System.DBNull.Value)),
                new SqlParameter("@Date", dtChanged), new SqlParameter("@Value", value), new SqlParameter("@Scope", scope), new SqlParameter("@Name", name));

            return result > 0;
        }


        /// <summary>
        /// Inserts a row whose SET_DateType is the byte value of SettingType.Int and whose value
        /// goes in SET_Int. The four other typed columns are not listed, so they get whatever the
        /// table supplies by default. Scope name and ScopeType are stored separately, and ScopeType
        /// is cast to a byte. An empty or null description becomes DB NULL. The statement does not
        /// check for an existing name and scope pair.
        /// </summary>
        internal bool NewSetting(string name, string scopeName, ScopeType scopeType, string description, DateTime dtChanged, Int32 value)
        {
            const string commandText = "INSERT INTO [dbo].[Settings] ([SET_Name],[SET_Scope],[SET_ScopeType],[SET_Description],[SET_Date],[SET_DateType],[SET_Int]) VALUES (@Name,@Scope,@ScopeType,@Description,@Date,@DateType,@Value)";

            var result = ExecuteCommand(commandText, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@Description", (!string.IsNullOrEmpty(description) ? description : (object)System.DBNull.Value)), new SqlParameter("@Scope", scopeName), new SqlParameter("@ScopeType", (Byte)scopeType),
                new SqlParameter("@Date", dtChanged), new SqlParameter("@DateType", (Byte)SettingType.Int), new SqlParameter("@Value", value), new SqlParameter("@Name", name));

            return result > 0;
        }

        /// <summary>
        /// Same as the Int32 insert, with the type marker set to SettingType.Double and the value
        /// stored in SET_Double.
        /// </summary>
        internal bool NewSetting(string name, string scopeName, ScopeType scopeType, string description, DateTime dtChanged, Double value)
        {
            const string commandText = "INSERT INTO [dbo].[Settings] ([SET_Name],[SET_Scope],[SET_ScopeType],[SET_Description],[SET_Date],[SET_DateType],[SET_Double]) VALUES (@Name,@Scope,@ScopeType,@Description,@Date,@DateType,@Value)";

            var result = ExecuteCommand(commandText, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@Description", (!string.IsNullOrEmpty(description) ? description : (object)System.DBNull.Value)), new SqlParameter("@Scope", scopeName), new SqlParameter("@ScopeType", (Byte)scopeType),
                new SqlParameter("@Date", dtChanged), new SqlParameter("@DateType", (Byte)SettingType.Double), new SqlParameter("@Value", value), new SqlParameter("@Name", name));

            return result > 0;
        }

        /// <summary>
        /// Same as the Int32 insert, with the type marker set to SettingType.DateTime and the value
        /// stored in SET_DateTime.
        /// </summary>
        internal bool NewSetting(string name, string scopeName, ScopeType scopeType, string description, DateTime dtChanged, DateTime value)
        {
            const string commandText = "INSERT INTO [dbo].[Settings] ([SET_Name],[SET_Scope],[SET_ScopeType],[SET_Description],[SET_Date],[SET_DateType],[SET_DateTime]) VALUES (@Name,@Scope,@ScopeType,@Description,@Date,@DateType,@Value)";

            var result = ExecuteCommand(commandText, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@Description", (!string.IsNullOrEmpty(description) ? description : (object)System.DBNull.Value)), new SqlParameter("@Scope", scopeName), new SqlParameter("@ScopeType", (Byte)scopeType),
                new SqlParameter("@Date", dtChanged), new SqlParameter("@DateType", (Byte)SettingType.DateTime), new SqlParameter("@Value", value), new SqlParameter("@Name", name));

            return result > 0;
        }

        /// <summary>
        /// Same as the Int32 insert, with the type marker set to SettingType.String and the value
        /// stored in SET_String.
        /// </summary>
        internal bool NewSetting(string name, string scopeName, ScopeType scopeType, string description, DateTime dtChanged, string value)
        {
            const string commandText = "INSERT INTO [dbo].[Settings] ([SET_Name],[SET_Scope],[SET_ScopeType],[SET_Description],[SET_Date],[SET_DateType],[SET_String]) VALUES (@Name,@Scope,@ScopeType,@Description,@Date,@DateType,@Value)";

            var result = ExecuteCommand(commandText, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@Description", (!string.IsNullOrEmpty(description) ? description : (object)System.DBNull.Value)), new SqlParameter("@Scope", scopeName), new SqlParameter("@ScopeType", (Byte)scopeType),
                new SqlParameter("@Date", dtChanged), new SqlParameter("@DateType", (Byte)SettingType.String), new SqlParameter("@Value", value), new SqlParameter("@Name", name));
            
            return result > 0;
        }

        /// <summary>
        /// Same as the Int32 insert, with the type marker set to SettingType.Boolean and the value
        /// stored in SET_Boolean.
        /// </summary>
        internal bool NewSetting(string name, string scopeName, ScopeType scopeType, string description, DateTime dtChanged, bool value)
        {
            const string commandText = "INSERT INTO [dbo].[Settings] ([SET_Name],[SET_Scope],[SET_ScopeType],[SET_Description],[SET_Date],[SET_DateType],[SET_Boolean]) VALUES (@Name,@Scope,@ScopeType,@Description,@Date,@DateType,@Value)";

            var result = ExecuteCommand(commandText, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@Description", (!string.IsNullOrEmpty(description) ? description : (object)System.DBNull.Value)), new SqlParameter("@Scope", scopeName), new SqlParameter("@ScopeType", (Byte)scopeType),
                new SqlParameter("@Date", dtChanged), new SqlParameter("@DateType", (Byte)SettingType.Boolean), new SqlParameter("@Value", value), new SqlParameter("@Name", name));

            return result > 0;
        }

        /// <summary>
        /// Removes every row with this name across all scopes. For example, a name present under
        /// three scopes loses all three rows. Returns true if any row was deleted.
        /// </summary>
        internal bool DeleteSetting(string name)
        {
            const string commandText = "DELETE FROM dbo.Settings WHERE SET_Name = @Name";
            var result = ExecuteCommand(commandText, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@Name", name));

            return result > 0;
        }

        /// <summary>
        /// Removes only the row or rows for this name within one scope, leaving the same name under
        /// other scopes in place.
        /// </summary>
        internal bool DeleteSetting(string name, string scopeName)
        {
            const string commandText = "DELETE FROM dbo.Settings WHERE SET_Name = @Name AND SET_Scope = @Scope";
            var result = ExecuteCommand(commandText, cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@Name", name), new SqlParameter("@Scope", scopeName));

            return result > 0;
        }


        /// <summary>
        /// Lists scope values from rows whose SET_ScopeType is stored as 3. GROUP BY reduces this
        /// to one row per distinct scope, however many settings share it.
        /// </summary>
        internal DataTable GetMachineNames()
        {
            const string commandText = "SELECT SET_Scope FROM dbo.Settings WHERE SET_ScopeType = 3 GROUP BY SET_Scope";
            DataTable dt = GetDataTable(commandText, false);
            return dt;
        }
        /// <summary>
        /// Reads the Applications table rather than Settings, returning each application's id and
        /// name with no filter.
        /// </summary>
        internal DataTable GetApplications()
        {
            const string commandText = "SELECT APP_ApplicationId, APP_ApplicationName FROM dbo.Applications";
            DataTable dt = GetDataTable(commandText, false);
            return dt;
        }

        #endregion
    }
}
