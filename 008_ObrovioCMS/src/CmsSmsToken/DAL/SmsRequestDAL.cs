/*
 * Reads and writes rows of the [cms].[SMS_Requests] table as SmsRequest objects. Reads run
 * parameterised SELECT statements through the inherited GetDataTable, and
 * SmsRequest_GetFromDataRow turns each DataRow into an entity. Saves go through the
 * SMS_Requests_Save stored procedure, which hands the row's key back in an input/output parameter.
 * The key lookup and the save accept an optional transaction container so they can run inside a
 * caller's transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Text;
using Obrovio.Common.DAL;

namespace Obrovio.CMS.CmsSmsToken.DAL
{
    public class SmsRequestDAL : UniformDatabaseAccess<SmsRequestDAL>
    {
        #region Private Static Constants
        private const string At = "@";
        /// <summary>
        /// Return value of the save procedure that counts as success; any other value makes
        /// SmsRequest_Save return false without touching the entity.
        /// </summary>
        private const int Result_Ok = 1;
		private const string Column_SMR_RequestsId = "SMR_RequestsId";
		private const string Column_SMT_TokenId = "SMT_TokenId";
		private const string Column_SMR_HttpMethod = "SMR_HttpMethod";
		private const string Column_SMR_Path = "SMR_Path";
		private const string Column_SMR_Body = "SMR_Body";
		private const string spSMS_Requests_Save = "[cms].[SMS_Requests_Save]";
		#endregion

        #region Private Methods
		/// <summary>
		/// Uses the constructor for loaded rows, so the result has IsNew and IsModified false. Key
		/// columns are parsed from their text form, so a NULL key would make new Guid throw a
		/// FormatException. A NULL body becomes an empty string rather than null.
		/// </summary>
		private SmsRequest SmsRequest_GetFromDataRow( DataRow dataRow )
		{
			return new SmsRequest(
				new Guid(dataRow[Column_SMR_RequestsId].ToString()),
				new Guid(dataRow[Column_SMT_TokenId].ToString()),
				dataRow[Column_SMR_HttpMethod].ToString(),
				dataRow[Column_SMR_Path].ToString(),
				(dataRow.IsNull(Column_SMR_Body)) ? string.Empty : dataRow[Column_SMR_Body].ToString()
			);
		}
        #endregion
        
        #region Public Methods
        /// <summary>
		/// Returns a list of ALL SmsRequests.
		/// </summary>
		public List<SmsRequest> SmsRequest_Get( )
		{
			// Loads the whole table with no filter; an empty table yields an empty list.
			return (
				GetDataTable( "SELECT * FROM [cms].[SMS_Requests];", false )
				.AsEnumerable()
				.Select( dataRow => SmsRequest_GetFromDataRow(dataRow) )
			).ToList();
		}
		/// <summary>
		/// Extracts the SmsRequest based on the primary key: RequestsId.
		/// </summary>
		public SmsRequest SmsRequest_GetByRequestsId( Guid RequestsId, SqlTransactionContainer transaction = null )
		{
			// Returns null when no row has this key.
			return (
				GetDataTable( "SELECT * FROM [cms].[SMS_Requests] WHERE [cms].[SMS_Requests].[SMR_RequestsId] = @SMR_RequestsId;", transaction, false,
					new SqlParameter( "@SMR_RequestsId", RequestsId ) )
				.AsEnumerable()
				.Select( dataRow => SmsRequest_GetFromDataRow(dataRow) )
			).FirstOrDefault();
		}
        /// <summary>
		/// Adds a new SmsRequest if the ID is null, otherwise it updates existing SmsRequest.
		/// </summary>
		public bool SmsRequest_Save( SmsRequest objSmsRequest, SqlTransactionContainer transaction = null )
		{
			// A missing RequestsId is sent as DBNull. The InputOutput direction lets the procedure
			// write the key it used, new or existing, back into this parameter.
			SqlParameter parameterSMR_RequestsId = new SqlParameter( "@SMR_RequestsId", System.Data.SqlDbType.UniqueIdentifier ) { Direction = ParameterDirection.InputOutput, Value = (objSmsRequest.RequestsId.HasValue) ? (object)objSmsRequest.RequestsId.Value : DBNull.Value };
			DatabaseAccess.SpReturn spReturn = ExecuteStoredProcedure( spSMS_Requests_Save, transaction,
				parameterSMR_RequestsId,
				new SqlParameter( "@SMT_TokenId", objSmsRequest.TokenId ),
				new SqlParameter( "@SMR_HttpMethod", objSmsRequest.HttpMethod ),
				new SqlParameter( "@SMR_Path", objSmsRequest.Path ),
				new SqlParameter( "@SMR_Body", objSmsRequest.Body ?? (object)DBNull.Value )
			);
			// The key is read back only on success. The assignment goes through the RequestsId
			// setter, so a newly inserted request ends with IsModified true because its key
			// changed from null.
			if ( spReturn.ReturnValue == Result_Ok )
			{
				objSmsRequest.RequestsId = new Nullable<Guid>( new Guid( parameterSMR_RequestsId.Value.ToString() ) );
				return true;
			}
			return false;
		}
		/// <summary>
		/// There is no ORDER BY, so when several requests share a token the row returned is
		/// whichever the database yields first; null when none match.
		/// </summary>
		public SmsRequest SmsRequest_GetByTokenId( Guid tokenId )
		{
			StringBuilder sqlQuery = new StringBuilder();
			sqlQuery.Append( "SELECT * FROM [cms].[SMS_Requests] WHERE [cms].[SMS_Requests].[SMT_TokenId] = @SMT_TokenId;" );
			return (
				GetDataTable( sqlQuery.ToString(), false,
					new SqlParameter( "@SMT_TokenId", tokenId ) )
				.AsEnumerable()
				.Select( dataRow => SmsRequest_GetFromDataRow(dataRow) )
			).FirstOrDefault();
		}
        #endregion
    }
}
