/*
 * Maps the [cms].[SMS_Tokens] table to SmsToken objects. Parameterised SELECTs through the
 * inherited GetDataTable produce DataRows, which SmsToken_GetFromDataRow turns into entities. The
 * SMS_Tokens_Save stored procedure inserts or updates a token and passes its key back through an
 * input/output parameter. Besides plain key lookup, the class can pick a user's newest token by
 * creation date.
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
    public class SmsTokenDAL : UniformDatabaseAccess<SmsTokenDAL>
    {
        #region Private Static Constants
        private const string At = "@";
        /// <summary>
        /// Procedure return value treated as success; anything else leaves the entity's TokenId
        /// unchanged and makes the save return false.
        /// </summary>
        private const int Result_Ok = 1;
		private const string Column_MSG_MessageId = "MSG_MessageId";
		private const string Column_USR_UserId = "USR_UserId";
		private const string Column_SMT_TokenId = "SMT_TokenId";
		private const string Column_SMT_Token = "SMT_Token";
		private const string Column_SMT_Used = "SMT_Used";
		private const string Column_SMT_CreationDate = "SMT_CreationDate";
		private const string Column_SMT_ExpirationDate = "SMT_ExpirationDate";
		private const string spSMS_Tokens_Save = "[cms].[SMS_Tokens_Save]";
		#endregion

        #region Private Methods
		/// <summary>
		/// Builds entities through the loading constructor, so they start unmodified and not new.
		/// The date columns are cast directly, so a NULL in either would throw an
		/// InvalidCastException.
		/// </summary>
		private SmsToken SmsToken_GetFromDataRow( DataRow dataRow )
		{
			return new SmsToken(
				new Guid(dataRow[Column_MSG_MessageId].ToString()),
				Convert.ToInt32(dataRow[Column_USR_UserId]),
				new Guid(dataRow[Column_SMT_TokenId].ToString()),
				dataRow[Column_SMT_Token].ToString(),
				Convert.ToBoolean(dataRow[Column_SMT_Used]),
				(DateTime)dataRow[Column_SMT_CreationDate],
				(DateTime)dataRow[Column_SMT_ExpirationDate]
			);
		}
        #endregion
        
        #region Public Methods
        /// <summary>
		/// Returns a list of ALL SmsTokens.
		/// </summary>
		public List<SmsToken> SmsToken_Get( )
		{
			// Loads every token with no filter; an empty table gives an empty list.
			return (
				GetDataTable( "SELECT * FROM [cms].[SMS_Tokens];", false )
				.AsEnumerable()
				.Select( dataRow => SmsToken_GetFromDataRow(dataRow) )
			).ToList();
		}
		/// <summary>
		/// Extracts the SmsToken based on the primary key: TokenId.
		/// </summary>
		public SmsToken SmsToken_GetByTokenId( Guid TokenId, SqlTransactionContainer transaction = null )
		{
			// Null when no token has this key.
			return (
				GetDataTable( "SELECT * FROM [cms].[SMS_Tokens] WHERE [cms].[SMS_Tokens].[SMT_TokenId] = @SMT_TokenId;", transaction, false,
					new SqlParameter( "@SMT_TokenId", TokenId ) )
				.AsEnumerable()
				.Select( dataRow => SmsToken_GetFromDataRow(dataRow) )
			).FirstOrDefault();
		}
        /// <summary>
		/// Adds a new SmsToken if the ID is null, otherwise it updates existing SmsToken.
		/// </summary>
		public bool SmsToken_Save( SmsToken objSmsToken, SqlTransactionContainer transaction = null )
		{
			// A token without an id is sent as DBNull. The InputOutput direction lets the
			// procedure return the key it used, new or existing.
			SqlParameter parameterSMT_TokenId = new SqlParameter( "@SMT_TokenId", SqlDbType.UniqueIdentifier ) { Direction = ParameterDirection.InputOutput, Value = (objSmsToken.TokenId.HasValue) ? (object)objSmsToken.TokenId.Value : DBNull.Value };
			DatabaseAccess.SpReturn spReturn = ExecuteStoredProcedure( spSMS_Tokens_Save, transaction,
				parameterSMT_TokenId,
				new SqlParameter( "@MSG_MessageId", objSmsToken.MessageId ),
				new SqlParameter( "@USR_UserId", objSmsToken.UserId ),
				new SqlParameter( "@SMT_Token", objSmsToken.Token ),
				new SqlParameter( "@SMT_Used", objSmsToken.Used ),
				new SqlParameter( "@SMT_CreationDate", objSmsToken.CreationDate ),
				new SqlParameter( "@SMT_ExpirationDate", objSmsToken.ExpirationDate )
			);
			// On success the returned key is copied onto the entity through the TokenId setter.
			// That setter flags the entity modified when the key changed, for example from null
			// after an insert.
			if ( spReturn.ReturnValue == Result_Ok )
			{
				objSmsToken.TokenId = new Nullable<Guid>( new Guid( parameterSMT_TokenId.Value.ToString() ) );
				return true;
			}
			return false;
		}
		/// <summary>
		/// Sorting by SMT_CreationDate descending makes FirstOrDefault return the user's most
		/// recent token; of tokens created at 10:00 and 10:05, the 10:05 one comes back. Returns
		/// null if the user has none. Whether that token is used or expired is not checked here.
		/// </summary>
		public SmsToken SmsToken_GetLastForUser( int userId )
		{
			StringBuilder sqlQuery = new StringBuilder();
			sqlQuery.Append( "SELECT * FROM [cms].[SMS_Tokens] WHERE [cms].[SMS_Tokens].[USR_UserId] = @USR_UserId ORDER BY [SMT_CreationDate] DESC;" );
			return (
				GetDataTable( sqlQuery.ToString(), false,
					new SqlParameter( "@USR_UserId", userId ) )
				.AsEnumerable()
				.Select( dataRow => SmsToken_GetFromDataRow(dataRow) )
			).FirstOrDefault();
		}
        #endregion
    }
}
