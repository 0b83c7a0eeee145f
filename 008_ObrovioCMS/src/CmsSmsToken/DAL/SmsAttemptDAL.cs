using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;
using Obrovio.Common.DAL;

namespace Obrovio.CMS.CmsSmsToken.DAL
{
    /// <summary>
    /// Functionality for SmsAttemptDAL.
    /// </summary>
    public class SmsAttemptDAL : UniformDatabaseAccess<SmsAttemptDAL>
    {
        #region Internal Columns

        private const string At = "@";
        /// <summary>
        /// Return value the save procedure signals success with.
        /// </summary>
        private const int    Result_Ok = 1;

        /// <summary>
        /// USR_UserId column name
        /// </summary>
        private const string Column_USR_UserId = "USR_UserId";

        /// <summary>
        /// SMA_AttemptId column name
        /// </summary>
        private const string Column_SMA_AttemptId = "SMA_AttemptId";

        /// <summary>
        /// SMT_TokenId column name
        /// </summary>
        private const string Column_SMT_TokenId = "SMT_TokenId";

        /// <summary>
        /// SMA_EnteredToken column name
        /// </summary>
        private const string Column_SMA_EnteredToken = "SMA_EnteredToken";

        /// <summary>
        /// SMA_DateEntered column name
        /// </summary>
        private const string Column_SMA_DateEntered = "SMA_DateEntered";

        #endregion

        #region Stored Procedure names

        private const string spSMS_Attempts_Save = "[cms].[SMS_Attempts_Save]";

        #endregion

        #region Private SmsAttemptDAL methods

        /// <summary>
        /// Maps database row to SmsAttempt model.
        /// </summary>
        /// <param name="dataRow">Database row.</param>
        /// <returns>SmsAttempt model.</returns>
        private SmsAttempt SmsAttempt_GetFromDataRow(DataRow dataRow)
        {
            // USR_UserId may be NULL; GUID columns are read via their string form.
            return new SmsAttempt
            (
                dataRow.IsNull(Column_USR_UserId) ? null : (int?) Convert.ToInt32(dataRow[Column_USR_UserId]),
                (Guid) new Guid(dataRow[Column_SMA_AttemptId].ToString()),
                (Guid) new Guid(dataRow[Column_SMT_TokenId].ToString()),
                (string)dataRow[Column_SMA_EnteredToken].ToString(),
                (DateTime) dataRow[Column_SMA_DateEntered]

            );
        }

        #endregion

        /// <summary>
        /// Selects all SmsAttempts from [cms].[SMS_Attempts] table.
        /// </summary>
        /// <returns>IEnumerable<SmsAttempt> - List of SmsAttempts.</returns>
        public List<SmsAttempt> SmsAttempt_Get() {
            // Reads through the SMS_Attempts_Get table-valued function, not the table.
            return GetDataTable(
                $@"SELECT * FROM [cms].[SMS_Attempts_Get] ();", false)
            .AsEnumerable().Select(dataRow => SmsAttempt_GetFromDataRow(dataRow)).ToList();
        }

        /// <summary>
        /// Selects SmsAttemptss from [cms].[SMS_Attempts] table by AttemptId.
        /// </summary>
        /// <returns>SmsAttempt - Single SmsAttempt.</returns>
        public SmsAttempt SmsAttempt_GetByAttemptId(Guid AttemptId, SqlTransactionContainer transaction = null) {
            // Returns null when no row matches.
            return GetDataTable(
                $@"SELECT * FROM [cms].[SMS_Attempts] WHERE [{Column_SMA_AttemptId}] = {At}{Column_SMA_AttemptId};", transaction, false,
                new SqlParameter($@"{At}{Column_SMA_AttemptId}", AttemptId))
            .AsEnumerable().Select(dataRow => SmsAttempt_GetFromDataRow(dataRow)).FirstOrDefault();
        }

        /// <summary>
        /// Saves SmsAttempt to [cms].[SMS_Attempts] table.
        /// </summary>
        /// <returns>bool - True if succesfully saved.</returns>
        public bool SmsAttempt_Save(SmsAttempt objSmsAttempt, SqlTransactionContainer transaction = null) {
            
            // InputOutput: a null AttemptId sends NULL so the procedure assigns one, which is read
            // back below only on success.
            var spReturnId = new SqlParameter {ParameterName = $@"{At}{Column_SMA_AttemptId}", Direction = ParameterDirection.InputOutput, SqlDbType = SqlDbType.UniqueIdentifier, Value = (objSmsAttempt.AttemptId == null ? DBNull.Value : (object) objSmsAttempt.AttemptId.Value)};
            // A null UserId is stored as NULL, for attempts made with no signed-in user.
            // DateEntered is passed from the model as is; GetLastByTokenId orders by it, so it
            // decides which attempt counts as last.
            var returnValues = ExecuteStoredProcedure(spSMS_Attempts_Save, transaction,
                spReturnId,
                new SqlParameter($@"{At}{Column_USR_UserId}", (object) objSmsAttempt.UserId ?? DBNull.Value),
                new SqlParameter($@"{At}{Column_SMT_TokenId}", (object) objSmsAttempt.TokenId),
                new SqlParameter($@"{At}{Column_SMA_EnteredToken}", (object) objSmsAttempt.EnteredToken),
                new SqlParameter($@"{At}{Column_SMA_DateEntered}", (object) objSmsAttempt.DateEntered)
            );

            // On any other return value the model keeps its previous AttemptId.
            if (returnValues.ReturnValue == Result_Ok)
            {
            
                objSmsAttempt.AttemptId = (Guid) new Guid(spReturnId.Value.ToString());
                return true;

            } else {

                return false;

            }
        }
        
        /// <summary>
        /// Select last SmsAttempt by Token ID.
        /// </summary>
        /// <param name="tokenId">Id of the token</param>
        /// <returns>Last SmsAttempt or null if no attempts are found</returns>
        public SmsAttempt SmsAttempt_GetLastByTokenId(Guid tokenId)
        {
            // Newest first by SMA_DateEntered; attempts with equal timestamps come back in no
            // defined order.
            return GetDataTable(
                $@"SELECT * FROM [cms].[SMS_Attempts] WHERE [cms].[SMS_Attempts].[SMT_TokenId] = @SMT_TokenId ORDER BY [SMA_DateEntered] DESC;", false,
                new SqlParameter($@"{At}SMT_TokenId", tokenId)).AsEnumerable().Select(dataRow =>
                SmsAttempt_GetFromDataRow(dataRow)).FirstOrDefault();
        }
        
    }
}
