/*
 * Wraps membership database calls made on one connection string. It looks up an application id by
 * name, fetches a single user row by guid, id or login, and resolves a login from an email. It
 * also runs the password-reset and user-creation procedures. Each method hands SqlParameter
 * objects to the DatabaseAccess helpers. Procedure results are read back from output parameters
 * through SqlParameterEx once the call has returned.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;
using Obrovio.Common.DAL;

namespace Obrovio.Common.Security
{
    public class OtherDatabaseMembershipDAL : DatabaseAccess
    {
        public OtherDatabaseMembershipDAL(string connectionString) : base(connectionString) { }

        public int GetApplicationId(string applicationName)
        {
            var application_id_param = SqlParameterEx.CreateOutput("@Result_Id", SqlDbType.Int);
            ExecuteStoredProcedure(
                "[dbo].[Application_Get]", 
                cmd => cmd.ExecuteNonQuery(), 
                new SqlParameter("@ApplicationName", applicationName),
                application_id_param);

            return SqlParameterEx.GetValue<int>(application_id_param);
        }

        /// <summary>
        /// Selects the user by guid through a table-valued function. The three GetUser overloads
        /// differ only in the function they call and the key they pass.
        /// </summary>
        internal DataRow GetUser(int applicationId, Guid userGuid) =>
            GetSingleRow("select * from [dbo].[Users_GetByGuid](@ApplicationId, @UserGuid)", false,
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@UserGuid", userGuid));

        public DataRow GetUser(int applicationId, int userId) =>
            GetSingleRow("select * from [dbo].[Users_GetById](@ApplicationId, @UserId)", false,
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@UserId", userId));

        public DataRow GetUser(int applicationId, string username) =>
            GetSingleRow("select * from [dbo].[Users_GetByLogin](@ApplicationId, @Login)", false,
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@Login", username));

        /// <summary>
        /// Returns the raw ExecuteScalar object rather than a string. Selecting a scalar function
        /// yields one row, so a SQL NULL from the function reaches the caller as DBNull.Value.
        /// </summary>
        public object GetUserNameByEmail(int applicationId, string email) => 
            ExecuteCommand("select [dbo].[Users_GetUserNameByEmail](@ApplicationId, @Email)", cmd => cmd.ExecuteScalar(),
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@Email", email));

        /// <summary>
        /// The procedure reports through five output parameters: three request guids, an expiry
        /// time and the user id.
        /// </summary>
        public UserRequestResult RequestPasswordReset(string login, string email, string ip)
        {
            // Returned unchanged when the procedure leaves the first request id unset.
            UserRequestResult result = default(UserRequestResult);
            var parsUserResetRequestId = SqlParameterEx.CreateOutput("@URS_UserResetRequestId", SqlDbType.UniqueIdentifier);
            var parsUserResetRequestId2 = SqlParameterEx.CreateOutput("@URS_UserResetRequestId2", SqlDbType.UniqueIdentifier);
            var parsUserResetRequestId3 = SqlParameterEx.CreateOutput("@URS_UserResetRequestId3", SqlDbType.UniqueIdentifier);
            var parsValidTo = SqlParameterEx.CreateOutput("@URS_ValidTo", SqlDbType.SmallDateTime);
            var parsUserId = SqlParameterEx.CreateOutput("@USR_UserId", SqlDbType.Int);

            ExecuteStoredProcedure<int>(
                    "dbo.Users_RequestPasswordReset",
                    cmd => cmd.ExecuteNonQuery(),
                    new SqlParameter("@USR_Login", login), new SqlParameter("@USR_Email", email),
                    new SqlParameter("@URS_ClientIP", ip), parsUserResetRequestId,
                    parsUserResetRequestId2, parsUserResetRequestId3, parsValidTo,
                    parsUserId);

            // Only the first guid is checked. When it is set, the other four outputs are read as
            // well and packed together with the caller's login, email and ip.
            if (parsUserResetRequestId.Value != null && parsUserResetRequestId.Value != DBNull.Value)
                result = new UserRequestResult(
                    SqlParameterEx.GetValue<int>(parsUserId),
                    login,
                    email,
                    ip,
                    SqlParameterEx.GetValue<Guid>(parsUserResetRequestId),
                    SqlParameterEx.GetValue<Guid>(parsUserResetRequestId2),
                    SqlParameterEx.GetValue<Guid>(parsUserResetRequestId3),
                    SqlParameterEx.GetValue<DateTime>(parsValidTo));
            return result;
        }

        /// <summary>
        /// Null or empty email, question, answer and comment are stored as SQL NULL. Login,
        /// password and salt go through as given. Last-activity and creation dates come from two
        /// separate local DateTime.Now calls, so they can differ by a tick.
        /// </summary>
        internal bool CreateUser(int applicationId, string username, string email, string password, string passwordSalt, string question,
            string answer, string comment, bool isApproved)
        {
            var user_id_param = SqlParameterEx.CreateOutput("@Result_NewId", SqlDbType.Int);

            ExecuteStoredProcedure<int>(
                    "[dbo].[Users_Add]",
                    cmd => cmd.ExecuteNonQuery(),
                    new SqlParameter("@ApplicationId", applicationId),
                    new SqlParameter("@Login", username),
                    new SqlParameter("@Email", (string.IsNullOrEmpty(email) ? DBNull.Value : (object)email)),
                    new SqlParameter("@Password", password),
                    new SqlParameter("@PasswordSalt", passwordSalt),
                    new SqlParameter("@Question", (string.IsNullOrEmpty(question) ? DBNull.Value : (object)question)),
                    new SqlParameter("@Answer", (string.IsNullOrEmpty(answer) ? DBNull.Value : (object)answer)),
                    new SqlParameter("@Comment", (string.IsNullOrEmpty(comment) ? DBNull.Value : (object)comment)),
                    new SqlParameter("@IsApproved", isApproved),
                    new SqlParameter("@LastActivityDate", DateTime.Now),
                    new SqlParameter("@LastLoginDate", DBNull.Value),
                    new SqlParameter("@LastPasswordChangedDate", DBNull.Value),
                    new SqlParameter("@CreationDate", DateTime.Now),
                    new SqlParameter("@IsOnline", false),
                    new SqlParameter("@IsLockedOut", false),
                    new SqlParameter("@LastLockedOutDate", DBNull.Value),
                    user_id_param);

            // Success means the procedure wrote a positive id. For example, a new id of 57 gives
            // true, while 0 or an unset output gives false.
            return SqlParameterEx.GetValue<int>(user_id_param) > 0;
        }
    }
}
