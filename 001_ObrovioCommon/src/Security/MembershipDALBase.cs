/*
 * Runs user-account and API-authentication operations against SQL Server through helpers inherited
 * from DatabaseAccess: stored procedures, scalar and table-valued functions called from SELECT
 * text, and plain table queries. Each method builds SqlParameter objects, runs one command, and
 * then reads its answer from output or return-value parameters, or turns the returned DataRows
 * into entity objects through a private *_GetFromDataRow mapper. The *_Save methods share one
 * pattern: an InputOutput id goes in, and only when the procedure returns Result_Ok is the id from
 * the database copied back onto the object passed in. The class declares no fields besides
 * constants, so calls share no state and can come in any order.
 */
using System;
using System.Configuration.Provider;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using Obrovio.Common.DAL;

namespace Obrovio.Common.Security
{
    /// <summary>
    /// Gets ExecuteStoredProcedure, ExecuteCommand, GetDataTable, GetSingleRow, CreateReturn and
    /// the PageIndex and PageSize parameter names from DatabaseAccess. No connection or transaction
    /// is opened here; the optional SqlTransactionContainer some methods take is only handed on to
    /// those helpers.
    /// </summary>
    public class MembershipDALBase : DatabaseAccess
    {
        #region Users_ChangePassword

        internal bool ChangePassword(int applicationId, string username, string password, string passwordSalt, int rowVersion)
        {
            SqlParameter prmResult = SqlParameterEx.CreateOutput("@Result", SqlDbType.Bit);

            // The lambda's ExecuteNonQuery row count and the helper's int result are both
            // discarded; the only outcome used is the output parameter, which can be read only
            // after this call has returned.
            ExecuteStoredProcedure<int>("[dbo].[Users_ChangePassword]", r => r.ExecuteNonQuery(),
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@Login", username),
                new SqlParameter("@Password", password),
                new SqlParameter("@PasswordSalt", passwordSalt),
                new SqlParameter("@RowVersion", rowVersion),
                prmResult
            );

            return SqlParameterEx.GetValue<bool>(prmResult);
        }

        /// <summary>
        /// Keyed by user id alone, with no application id, unlike the login-based methods around
        /// it. It returns nothing, so a caller cannot tell whether any tokens were removed.
        /// </summary>
        internal void RemoveApiTokens(int userId)
        {
            ExecuteStoredProcedure<int>("[dbo].[Users_RemoveApiTokens]", r => r.ExecuteNonQuery(),
                new SqlParameter("@USR_UserId", userId)
            );
        }

        #endregion

        #region Users_ChangePasswordQandA

        internal bool ChangePasswordQandA(int applicationId, string username, string question, string answer)
        {
            SqlParameter prmResult = SqlParameterEx.CreateOutput("@Result", SqlDbType.Bit);

            ExecuteStoredProcedure<int>("[dbo].[Users_ChangePasswordQandA]", r => r.ExecuteNonQuery(),
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@Login", username),
                new SqlParameter("@Question", question),
                new SqlParameter("@Answer", answer),
                prmResult
            );

            return SqlParameterEx.GetValue<bool>(prmResult);
        }

        #endregion

        #region Users_Add

        /// <summary>
        /// Inserts a user row in a single procedure call. Optional text arguments that are null or
        /// empty become SQL NULL. The login dates, lockout date and online and lockout flags are
        /// not taken from the caller but are fixed here for every new account. Password and salt
        /// are sent unchanged.
        /// </summary>
        public bool CreateUser(int applicationId, string username, string email, string password, string passwordSalt,
            string question, string answer, string comment, bool isApproved, int rowVersion,
            bool requirePasswordChange, bool passwordNeverExpires, string mobilePhone, string externalId, string externalLogin, string externalEmail,
            int? userAccountAuthorityId)
        {
            // The procedure writes the new user's id here, but the method reduces it to a bool. A
            // caller that needs the id has to fetch the user again, for example with GetUser by
            // login.
            SqlParameter prmResult = SqlParameterEx.CreateOutput("@Result_NewId", SqlDbType.Int);

            // Both @LastActivityDate and @CreationDate use DateTime.Now, which is local time and
            // is read twice, so the two values can differ by a few ticks. @LastLoginDate,
            // @LastPasswordChangedDate and @LastLockedOutDate always start as NULL, and @IsOnline
            // and @IsLockedOut always start as false.
            ExecuteStoredProcedure<int>("[dbo].[Users_Add]", r => r.ExecuteNonQuery(),
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@Login", username),
                new SqlParameter("@Email", !String.IsNullOrEmpty(email) ? email : (object)DBNull.Value),
                new SqlParameter("@Password", password),
                new SqlParameter("@PasswordSalt", passwordSalt),
                new SqlParameter("@Question", !String.IsNullOrEmpty(question) ? question : (object)DBNull.Value),
                new SqlParameter("@Answer", !String.IsNullOrEmpty(answer) ? answer : (object)DBNull.Value),
                new SqlParameter("@Comment", !String.IsNullOrEmpty(comment) ? comment : (object)DBNull.Value),
                new SqlParameter("@IsApproved", isApproved),
                new SqlParameter("@LastActivityDate", DateTime.Now),
                new SqlParameter("@LastLoginDate", DBNull.Value),
                new SqlParameter("@LastPasswordChangedDate", DBNull.Value),
                new SqlParameter("@CreationDate", DateTime.Now),
                new SqlParameter("@IsOnline", false),
                new SqlParameter("@IsLockedOut", false),
                new SqlParameter("@LastLockedOutDate", DBNull.Value),
                new SqlParameter("@RowVersion", rowVersion),
                new SqlParameter("@RequirePasswordChange", requirePasswordChange),
                new SqlParameter("@PasswordNeverExpires", passwordNeverExpires),
                new SqlParameter("@MobilePhone", !String.IsNullOrEmpty(mobilePhone) ? mobilePhone : (object)DBNull.Value),
                new SqlParameter("@ExternalId", !String.IsNullOrEmpty(externalId) ? externalId : (object)DBNull.Value),
                new SqlParameter("@ExternalLogin", !String.IsNullOrEmpty(externalLogin) ? externalLogin : (object)DBNull.Value),
                new SqlParameter("@ExternalEmail", !String.IsNullOrEmpty(externalEmail) ? externalEmail : (object)DBNull.Value),
                new SqlParameter("@UserAccountAuthorityId", userAccountAuthorityId ?? (object)DBNull.Value),
                prmResult
            );

            // Any id above zero counts as success. Zero or a negative id gives false. Example: a
            // written id of 0 returns false, and 57 returns true.
            return SqlParameterEx.GetValue<int>(prmResult) > 0;
        }

        #endregion

        #region Users_Delete

        /// <summary>
        /// Removes a user, chosen by login and application, through dbo.Users_Delete. The user id,
        /// login and client IP arguments are sent as separate "Deleted…" values alongside it. The
        /// permanent flag defaults to false, and the transaction defaults to null; both are only
        /// passed on.
        /// </summary>
        public bool DeleteUser(int applicationId, string username, bool deleteAllRelatedData,
            int userId, string login, int clientIp, bool permanent = false,
            SqlTransactionContainer transaction = null)
        {
            SqlParameter prmResult = SqlParameterEx.CreateOutput("@Result", SqlDbType.Bit);

            // The application id is narrowed with a (Byte) cast, so it must lie in 0–255 to reach
            // the procedure unchanged. This is the only call here that passes the transaction
            // container through.
            ExecuteStoredProcedure<int>("dbo.Users_Delete", transaction, r => r.ExecuteNonQuery(),
                new SqlParameter("@UserLogin", username),
                new SqlParameter("@ApplicationId", (Byte)applicationId),
                new SqlParameter("@DeleteAll", deleteAllRelatedData),
                new SqlParameter("@DeletedUserId", userId), new SqlParameter("@DeletedLogin", login),
                new SqlParameter("@DeletedClientIp", clientIp), new SqlParameter("@Permanent", permanent),
                prmResult);

            // True or false comes solely from the @Result bit the procedure sets.
            return SqlParameterEx.GetValue<bool>(prmResult);
        }

        /// <summary>
        /// Counterpart to DeleteUser, keyed by user id only. No result is returned, so the caller
        /// cannot tell whether a row was restored.
        /// </summary>
        internal void RestoreUser(int userId)
        {
            ExecuteStoredProcedure<int>("dbo.Users_Restore", r => r.ExecuteNonQuery(),
                new SqlParameter("@UserId", userId));
        }

        #endregion

        #region Users_GetAll

        /// <summary>
        /// Returns one page of users plus, through count, the total number of matching rows. That
        /// total comes from the procedure's RETURN value, not from the number of rows in the table
        /// that comes back. Empty sort and filter arguments are sent as NULL.
        /// </summary>
        internal DataTable GetAllUsers(int applicationId, int pageIndex, int pageSize, string sortColumn, SortOrder? sort, string queryExpression, out int count)
        {
            count = 0;

            // A parameter with Direction ReturnValue needs no name. ADO.NET fills it with the
            // procedure's RETURN code once the command has finished.
            var outputParam = new SqlParameter
            {
                Direction = ParameterDirection.ReturnValue
            };

            // A null sort becomes NULL. Otherwise the enum's member name is sent as text, because
            // sort.ToString() on a nullable that has a value yields the member name. The filter
            // string is passed through unaltered as @WhereExp.
            var dataTable = GetDataTable("[dbo].[Users_GetAll]", true, 
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter(PageIndex, pageIndex),
                new SqlParameter(PageSize, pageSize),
                new SqlParameter("@SortColumn", !string.IsNullOrEmpty(sortColumn) ? sortColumn : (object)DBNull.Value),
                new SqlParameter("@SortDir", !sort.HasValue ? (object)DBNull.Value : sort.ToString()),
                new SqlParameter("@WhereExp", !string.IsNullOrEmpty(queryExpression) ? queryExpression : (object)DBNull.Value),
                outputParam 
                );

            // Read only after GetDataTable has returned, because ADO.NET fills return and output
            // values only when the command has finished.
            count = Convert.ToInt32(outputParam.Value);

            return dataTable;
        }
        
        /// <summary>
        /// Asks for page 1 with a page size of int.MaxValue - 1, no sort column, no sort order and
        /// no filter, so the one page requested spans every row the procedure returns. The total
        /// count is discarded.
        /// </summary>
        internal DataTable GetAllUsers(int applicationId)
        {
            var count = 0;
            
            return GetAllUsers(applicationId, 1, int.MaxValue - 1, string.Empty, null, string.Empty, out count);
        }

        #endregion

        #region Application_Get

        public int GetApplicationId(string applicationName)
        {
            SqlParameter prmResult = SqlParameterEx.CreateOutput("@Result_Id", SqlDbType.Int);

            ExecuteStoredProcedure<int>("[dbo].[Application_Get]", r => r.ExecuteNonQuery(),
                new SqlParameter("@ApplicationName", applicationName),
                prmResult
            );

            return SqlParameterEx.GetValue<int>(prmResult);
        }

        #endregion

        #region Users_GetOnlineCount

        /// <summary>
        /// Calls a scalar SQL function from SELECT text instead of a stored procedure. The (int)
        /// unboxing cast requires ExecuteScalar to return a boxed int.
        /// </summary>
        internal int GetNumberOfUsersOnline(int applicationId)
        {
            return ExecuteCommand<int>("select [dbo].[Users_GetOnlineCount](@ApplicationId)", r => (int)r.ExecuteScalar(),
                new SqlParameter("@ApplicationId", applicationId)
            );
        }

        #endregion

        #region Users_GetByGuid

        /// <summary>
        /// Three GetUser overloads exist, choosing the lookup by argument type: a Guid goes to
        /// Users_GetByGuid, an int to Users_GetById, and a string to Users_GetByLogin. A login held
        /// in a string such as "42" therefore goes down the login path, not the id path. Each
        /// selects from a table-valued function and hands back a single DataRow.
        /// </summary>
        internal DataRow GetUser(int applicationId, Guid userGuid)
        {
            return GetSingleRow("select * from [dbo].[Users_GetByGuid](@ApplicationId, @UserGuid)", false,
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@UserGuid", userGuid)
            );
        }

        #endregion
        
        #region Users_GetById
        
        public DataRow GetUser(int applicationId, int userId)
        {
            return GetSingleRow("select * from [dbo].[Users_GetById](@ApplicationId, @UserId)", false, 
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@UserId", userId)
            );
        }
        
        #endregion

        #region Users_GetByLogin
        
        public DataRow GetUser(int applicationId, string username)
        {
            return GetSingleRow("select * from [dbo].[Users_GetByLogin](@ApplicationId, @Login)", false, 
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@Login", username)
            );
        }
        
        #endregion

        #region Users_GetByExternalId

        /// <summary>
        /// Looks a user up by an authority id plus external id, not by application id, so the same
        /// external id may exist under different authorities.
        /// </summary>
        internal DataRow GetUserByExternalId(int userAccountAuthorityId, string externalId)
        {
            return GetSingleRow("select * from [dbo].[Users_GetByExternalId](@UserAccountAuthorityId, @ExternalId)", false,
                new SqlParameter("@UserAccountAuthorityId", userAccountAuthorityId),
                new SqlParameter("@ExternalId", externalId)
            );
        }

        #endregion

        #region Users_GetUserNameByEmail

        /// <summary>
        /// Returns the raw scalar from the SQL function as object, uncast. The caller must handle a
        /// missing value itself: ADO.NET returns DBNull when the selected value is NULL.
        /// </summary>
        public object GetUserNameByEmail(int applicationId, string email)
        {
            return ExecuteCommand("select [dbo].[Users_GetUserNameByEmail](@ApplicationId, @Email)", r => r.ExecuteScalar(),
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@Email", email)
            );
        }

        #endregion

        #region Users_GetUserNameByMobilePhone

        /// <summary>
        /// Same shape as GetUserNameByEmail, but matched on mobile phone. The result is likewise an
        /// uncast object.
        /// </summary>
        public object GetUserNameByMobilePhone(int applicationId, string mobilePhone)
        {
            return ExecuteCommand("select [dbo].[Users_GetUserNameByMobilePhone](@ApplicationId, @MobilePhone)", r => r.ExecuteScalar(),
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@MobilePhone", mobilePhone)
            );
        }

        #endregion

        #region Users_GetUsersByEmail

        /// <summary>
        /// The match text is passed exactly as given; no wildcards are added here. Rows for the
        /// requested page come back in the DataTable, and the total matching count comes out
        /// through count.
        /// </summary>
        internal DataTable GetUsersByEmail(int applicationId, string emailToMatch, int pageIndex, int pageSize, out int count)
        {
            // The RETURN value holds the number of all matching rows, as in GetAllUsers.
            var outputParam = new SqlParameter { Direction = ParameterDirection.ReturnValue };
            var dataTable = GetDataTable("[dbo].[Users_GetUsersByEmail]", true, 
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@EmailToMatch", emailToMatch),
                new SqlParameter(PageIndex, pageIndex),
                new SqlParameter(PageSize, pageSize),
                outputParam
                );
            // This value is set only after GetDataTable has completed, so the count and the rows
            // come from the same execution.
            count = Convert.ToInt32(outputParam.Value);
            return dataTable;
        }

        #endregion

        #region Users_GetUsersByRole

        /// <summary>
        /// Unlike the other user searches, this one has no paging and no count: every user with the
        /// given role number comes back in one DataTable.
        /// </summary>
        public DataTable GetUsersByRole(int applicationId, int userRole)
        {
            return GetDataTable("[dbo].[Users_GetUsersByRole]", true, 
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@Role", userRole)
                );
        }

        #endregion

        #region Users_GetUsersByUserName

        /// <summary>
        /// Mirrors GetUsersByEmail, with the login as the match text. The same RETURN-value rule
        /// applies to count.
        /// </summary>
        internal DataTable GetUsersByUserName(int applicationId, string userNameToMatch, int pageIndex, int pageSize, out int count)
        {
            // The RETURN value holds the number of all matching rows, as in GetAllUsers.
            var outputParam = new SqlParameter { Direction = ParameterDirection.ReturnValue };
            var dataTable = GetDataTable("[dbo].[Users_GetUsersByUserName]", true, 
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@UserNameToMatch", userNameToMatch),
                new SqlParameter(PageIndex, pageIndex),
                new SqlParameter(PageSize, pageSize),
                outputParam
                );
            count = Convert.ToInt32(outputParam.Value);
            return dataTable;
        }

        #endregion

        #region Users_Unlock

        internal bool UnlockUser(int applicationId, string username)
        {
            SqlParameter prmResult = SqlParameterEx.CreateOutput("@Result", SqlDbType.Bit);

            ExecuteStoredProcedure<int>("[dbo].[Users_Unlock]", r => r.ExecuteNonQuery(),
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@Login", username),
                prmResult
            );

            return SqlParameterEx.GetValue<bool>(prmResult);
        }

        #endregion

        #region Users_Update

        /// <summary>
        /// Writes the editable fields of an existing user, found by login and application.
        /// Password, salt, question and answer are not sent here; they change through
        /// ChangePassword and ChangePasswordQandA.
        /// </summary>
        internal void UpdateUser(int applicationId, MembershipUser user)
        {
            // A null user is ignored silently; no call is made and no error is raised.
            if (user == null) return;
            
            // Empty strings become NULL, as in CreateUser. A LastLockoutDate equal to
            // DateTime.MinValue is sent as NULL, so a user who was never locked keeps a NULL
            // lockout date. A null DefaultRoleId or UserAccountAuthorityId also becomes NULL.
            ExecuteStoredProcedure<int>("[dbo].[Users_Update]", r => r.ExecuteNonQuery(),
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@Login", user.UserName),
                new SqlParameter("@Email", !string.IsNullOrEmpty(user.Email) ? user.Email : (object)DBNull.Value),
                new SqlParameter("@Comment", !string.IsNullOrEmpty(user.Comment) ? user.Comment : (object)DBNull.Value),
                new SqlParameter("@IsApproved", user.IsApproved),
                new SqlParameter("@IsOnline", user.IsOnline),
                new SqlParameter("@IsLockedOut", user.IsLockedOut),
                new SqlParameter("@LastLockedOutDate", user.LastLockoutDate == DateTime.MinValue ? DBNull.Value : (object)user.LastLockoutDate),
                new SqlParameter("@DefaultRoleId", user.DefaultRoleId ?? (object)DBNull.Value),
                new SqlParameter("@RowVersion", user.RowVersion),
                new SqlParameter("@RequirePasswordChange", user.RequirePasswordChange),
                new SqlParameter("@PasswordNeverExpires", user.PasswordNeverExpires),
                new SqlParameter("@MobilePhone", !string.IsNullOrEmpty(user.MobilePhone) ? user.MobilePhone : (object)DBNull.Value),
                new SqlParameter("@ExternalId", !string.IsNullOrEmpty(user.ExternalId) ? user.ExternalId : (object)DBNull.Value),
                new SqlParameter("@ExternalLogin", !string.IsNullOrEmpty(user.ExternalLogin) ? user.ExternalLogin : (object)DBNull.Value),
                new SqlParameter("@ExternalEmail", !string.IsNullOrEmpty(user.ExternalEmail) ? user.ExternalEmail : (object)DBNull.Value),
                new SqlParameter("@UserAccountAuthorityId", user.UserAccountAuthorityId ?? (object)DBNull.Value)
            );
        }
        
        #endregion

        #region Users_UpdateFromXml

        /// <summary>
        /// Hands a whole XML document to dbo.Users_UpdateFromXml for one application; its layout is
        /// defined by the procedure, not by this class.
        /// </summary>
        internal void UpdateFromXml(int applicationId, SqlXml sqlXml)
        {
            ExecuteStoredProcedure<int>("[dbo].[Users_UpdateFromXml]", r => r.ExecuteNonQuery(),
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@Xml", sqlXml)
            );
        }
        
        /// <summary>
        /// Updates one user's activity date, login date and failure, token and login counters
        /// through dbo.Users_UpdateFromXml_Simple, using plain parameters instead of XML. A null
        /// lastLoginDate is sent as NULL.
        /// </summary>
        internal void UpdateFromXml(int applicationId, int userId, DateTime lastActivityDate, DateTime? lastLoginDate, int failedPasswordAttemptCount, 
            int failedPasswordAnswerAttemptCount, int failedTokenAttemptCount, int tokenRequestsCount, int loginCount)
        {
            // All counters are sent as absolute values, not increments, so the caller must pass
            // the full new totals.
            ExecuteStoredProcedure<int>("[dbo].[Users_UpdateFromXml_Simple]", r => r.ExecuteNonQuery(),
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@LastActivityDate", lastActivityDate),
                new SqlParameter("@LastLoginDate", lastLoginDate ?? (object)DBNull.Value),
                new SqlParameter("@FailedPasswordAttemptCount", failedPasswordAttemptCount),
                new SqlParameter("@FailedPasswordAnswerAttemptCount", failedPasswordAnswerAttemptCount),
                new SqlParameter("@FailedTokenAttemptCount", failedTokenAttemptCount),
                new SqlParameter("@TokenRequestsCount", tokenRequestsCount),
                new SqlParameter("@LoginCount", loginCount)
            );
        }

        #endregion

        #region UpdateFailedValidateUser

        /// <summary>
        /// Immutable result of one failed-validation update: the login it concerns, the attempt
        /// count and the start of the current counting window, the lockout flag and date, and the
        /// status code. The private setters allow assignment only from the constructors.
        /// </summary>
        internal struct UpdateFailedValidateUserResult
        {
            public string UserName { get; private set; }
            public int NumberOfAttempts { get; private set; }
            public DateTime WindowStart { get; private set; }
            public Boolean IsLockedOut { get; private set; }
            public DateTime LockOutDate { get; private set; }
            public UpdateFailedValidateUserStatus Result { get; private set; }

            /// <summary>
            /// The ": this()" call zero-initialises the struct first, which C# requires before a
            /// struct constructor may assign auto-properties. Removing it can stop the constructor
            /// compiling.
            /// </summary>
            internal UpdateFailedValidateUserResult(string userName, int numberOfAttempts, DateTime windowStart, bool isLockedOut,
                DateTime lockOutDate, UpdateFailedValidateUserStatus result) : this()
            {
                UserName = userName;
                NumberOfAttempts = numberOfAttempts;
                WindowStart = windowStart;
                IsLockedOut = isLockedOut;
                LockOutDate = lockOutDate;
                Result = result;
            }

            /// <summary>
            /// Used when only a status is known: counts are zero, dates are DateTime.MinValue and
            /// IsLockedOut is false, so callers should check Result before trusting the other
            /// values.
            /// </summary>
            internal UpdateFailedValidateUserResult(string userName, UpdateFailedValidateUserStatus result) : this()
            {
                UserName = userName;
                NumberOfAttempts = 0;
                WindowStart = DateTime.MinValue;
                IsLockedOut = false;
                LockOutDate = DateTime.MinValue;
                Result = result;
            }
        }

        /// <summary>
        /// Each value is a code the procedure returns through RETURN. By the member names, positive
        /// codes mean a failure was recorded, each even code being the "and locked" twin of the odd
        /// code before it (1 and 2 for password, 3 and 4 for answer, 5 and 6 for token). Negative
        /// codes mean nothing was recorded.
        /// </summary>
        internal enum UpdateFailedValidateUserStatus : int
        {
            UpdatedFailedPassword = 1,
            UpdatedFailedPasswordAndLocked = 2,
            UpdatedFailedAnswer = 3,
            UpdatedFailedAnswerAndLocked = 4,
            UpdateFailedToken = 5,
            UpdateFailedTokenAndLocked = 6,
            UserNotFoundOrNotApproved = -1,
            UserLockedOut = -2,
            Error = -100
        }

        /// <summary>
        /// Records one failed attempt of the given type in a single call and returns the state that
        /// comes back. maxAttempts and windowLength are passed on unchanged; how they are applied
        /// is decided inside the procedure.
        /// </summary>
        private UpdateFailedValidateUserResult UpdateFailedValidateUser(Byte applicationId, string username, byte failureType, int maxAttempts,
            int windowLength)
        {
            // The four outputs start as DBNull, so a value the procedure never sets stays DBNull
            // and falls back to the defaults given below.
            var prmCurrentAttempts = new SqlParameter("@CurrentAttempts", SqlDbType.Int) { Direction = ParameterDirection.Output, Value = DBNull.Value };
            var prmFailureWindowStart = new SqlParameter("@WindowStart", SqlDbType.DateTime) { Direction = ParameterDirection.Output, Value = DBNull.Value };
            var prmIsLockedOut = new SqlParameter("@IsLockedOut", SqlDbType.Bit) { Direction = ParameterDirection.Output, Value = DBNull.Value };
            var prmLockedOutDate = new SqlParameter("@LockedOutDate", SqlDbType.DateTime) { Direction = ParameterDirection.Output, Value = DBNull.Value };

            // Receives the procedure's RETURN code, which becomes UpdateFailedValidateUserStatus.
            var result = new SqlParameter() { Direction = ParameterDirection.ReturnValue };

            // Typed explicitly as TinyInt, matching the Byte argument, so the id reaches the
            // procedure as a one-byte integer.
            var prmAppId = new SqlParameter("@AppId", SqlDbType.TinyInt) { Value = applicationId, Direction = ParameterDirection.Input };

            ExecuteStoredProcedure<int>("dbo.Users_UpdateFailedValidateUser", r => r.ExecuteNonQuery(),
                prmAppId,
                new SqlParameter("@Login", username),
                new SqlParameter("@FailureType", failureType),
                new SqlParameter("@MaxAttempts", maxAttempts),
                new SqlParameter("@WindowLength", windowLength),
                prmCurrentAttempts,
                prmFailureWindowStart,
                prmIsLockedOut,
                prmLockedOutDate,
                result
            );

            // The RETURN value is unboxed to int, then cast to the enum. C# allows a cast from an
            // int with no matching member, so a code such as 0 gives an unnamed enum value instead
            // of an error.
            var resultValue = (UpdateFailedValidateUserStatus)(int)result.Value;

            // Each output goes through Utils.GetValueOrDefault with 0, DateTime.MinValue, false
            // and DateTime.MinValue passed as the defaults. The login sent in is copied into the
            // result.
            return new UpdateFailedValidateUserResult(username, Utils.GetValueOrDefault<int>(prmCurrentAttempts.Value, 0),
                Utils.GetValueOrDefault<DateTime>(prmFailureWindowStart.Value, DateTime.MinValue), Utils.GetValueOrDefault<bool>(prmIsLockedOut.Value, false),
                Utils.GetValueOrDefault<DateTime>(prmLockedOutDate.Value, DateTime.MinValue), resultValue);
        }
        
        /// <summary>
        /// Takes the application id, attempt limit and window length from the provider settings, so
        /// callers supply only the login and the failure type.
        /// </summary>
        internal UpdateFailedValidateUserResult UpdateFailedAttemptCount(string username, MembershipProvider provider, byte failureType)
        {
            // Convert.ToByte throws OverflowException for an ApplicationID outside 0–255; for
            // example, 300 fails here before any database call.
            return UpdateFailedValidateUser(Convert.ToByte(provider.ApplicationID), username, failureType, provider.MaxInvalidPasswordAttempts, provider.PasswordAttemptWindow);
        }

        #endregion
        
        #region Users_RequestPasswordReset
        
        /// <summary>
        /// Asks the database to open a password-reset request for the login and email pair. Three
        /// GUID tokens and a user id come back. When no request is created, an empty
        /// UserRequestResult is returned instead of null.
        /// </summary>
        public UserRequestResult RequestPasswordReset(string login, string email, string ip, DateTime? validTo = null)
        {
            // Without an explicit expiry, the request lasts one day from now in local time; a call
            // at 10:00 gives validTo at 10:00 the next day.
            validTo ??= DateTime.Now.AddDays(1);
            
            // A default result stands in until tokens are known, so callers always receive an
            // object.
            var result = new UserRequestResult();
           
            // The request is identified by three separate GUIDs. ResetPassword later has to
            // present all three together.
            SqlParameter prmToken1 = SqlParameterEx.CreateOutput("@URS_UserResetRequestId", SqlDbType.UniqueIdentifier);
            SqlParameter prmToken2 = SqlParameterEx.CreateOutput("@URS_UserResetRequestId2", SqlDbType.UniqueIdentifier);
            SqlParameter prmToken3 = SqlParameterEx.CreateOutput("@URS_UserResetRequestId3", SqlDbType.UniqueIdentifier);
            SqlParameter prmUserId = SqlParameterEx.CreateOutput("@USR_UserId", SqlDbType.Int);

            ExecuteStoredProcedure<int>("dbo.Users_RequestPasswordReset", r => r.ExecuteNonQuery(),
                new SqlParameter("@USR_Login", login),
                new SqlParameter("@USR_Email", email),
                new SqlParameter("@URS_ClientIP", ip),
                new SqlParameter("@URS_ValidTo", validTo),
                prmToken1,
                prmToken2,
                prmToken3,
                prmUserId
            );

            // Only the first token is checked. Its being set, neither null nor DBNull, is the sign
            // that a request exists; the other two tokens and the user id are then read on that
            // basis.
            if (prmToken1.Value != null && !(prmToken1.Value is DBNull))
                result = new UserRequestResult(SqlParameterEx.GetValue<int>(prmUserId), login, email, ip,
                    SqlParameterEx.GetValue<Guid>(prmToken1), SqlParameterEx.GetValue<Guid>(prmToken2), SqlParameterEx.GetValue<Guid>(prmToken3), validTo.Value);

            return result;
        }

        #endregion
        
        #region Users_ResetPassword
        
        public int? ResetPassword(Guid UserResetRequestId1, Guid UserResetRequestId2, Guid UserResetRequestId3, string ip, bool DeleteToken)
        {
            SqlParameter prmUserId = SqlParameterEx.CreateOutput("@USR_UserId", SqlDbType.Int);

            ExecuteStoredProcedure<int>("dbo.Users_ResetPassword", r => r.ExecuteNonQuery(),
                new SqlParameter("@URS_UserResetRequestId", UserResetRequestId1),
                new SqlParameter("@URS_UserResetRequestId2", UserResetRequestId2),
                new SqlParameter("@URS_UserResetRequestId3", UserResetRequestId3),
                new SqlParameter("@ClientIP", ip),
                new SqlParameter("@DeleteToken", DeleteToken),
                prmUserId
            );

            // Null or DBNull in the output means no user was matched, which the method turns into
            // a null result instead of 0.
            if (prmUserId.Value != null && !(prmUserId.Value is DBNull))
                return SqlParameterEx.GetValue<int>(prmUserId);

            return null;
        }
        
        #endregion
        
        #region Users_CreateActivationToken
        
        /// <summary>
        /// Has the database generate two GUID tokens for the user and returns them joined into one
        /// string, which ActivateAccount later takes back as two GUIDs.
        /// </summary>
        public string CreateActivationToken(int userId, string ip)
        {
            SqlParameter prmToken1 = SqlParameterEx.CreateOutput("@USA_ActivationToken", SqlDbType.UniqueIdentifier);
            SqlParameter prmToken2 = SqlParameterEx.CreateOutput("@USA_ActivationToken2", SqlDbType.UniqueIdentifier);

            ExecuteStoredProcedure<int>("dbo.Users_CreateActivationToken", r => r.ExecuteNonQuery(),
                new SqlParameter("@USR_UserId", userId),
                new SqlParameter("@USA_ClientIP", ip),
                prmToken1,
                prmToken2
            );

            // Each Guid.ToString() gives 36 characters in the 8-4-4-4-12 form. Concatenation gives
            // 72 characters, and removing the eight dashes leaves 64 hex digits: the first 32 are
            // token one, the last 32 token two.
            return string.Concat(
                SqlParameterEx.GetValue<Guid>(prmToken1).ToString(),
                SqlParameterEx.GetValue<Guid>(prmToken2).ToString()).Replace("-", string.Empty);
        }
        
        #endregion

        #region Users_ActivateAccount

        /// <summary>
        /// Returns the activation status together with the user id. The id is nullable because the
        /// procedure may leave it unset, for example when activation does not succeed.
        /// </summary>
        public KeyValuePair<UserAccountActivationResult, int?> ActivateAccount(Guid ActivationToken1, Guid ActivationToken2, string ip)
        {
            SqlParameter prmResult = SqlParameterEx.CreateOutput("@Result", SqlDbType.TinyInt);
            SqlParameter prmUserId = SqlParameterEx.CreateOutput("@USR_UserId", SqlDbType.Int);

            ExecuteStoredProcedure<int>("dbo.Users_ActivateAccount", r => r.ExecuteNonQuery(),
                new SqlParameter("@USA_ActivationToken", ActivationToken1),
                new SqlParameter("@USA_ActivationToken2", ActivationToken2),
                new SqlParameter("@ClientIP", ip),
                prmResult,
                prmUserId
            );

            // The TinyInt output is read as byte before the cast, because a direct int cast of the
            // boxed byte would fail to unbox.
            var activationResult = (UserAccountActivationResult)SqlParameterEx.GetValue<byte>(prmResult);
            int? userId = SqlParameterEx.GetValue<int?>(prmUserId);

            return new KeyValuePair<UserAccountActivationResult, int?>(activationResult, userId);
        }

        #endregion
        
        #region Users_CreateLoginToken
        
        /// <summary>
        /// Outcome of a login-token request: the user id that was passed in, the attempt count and
        /// window start written by the procedure, and a token that is null when none was issued.
        /// </summary>
        internal struct CreateLoginTokenResult
        {
            public int UserId { get; private set; }
            public int NumberOfAttempts { get; private set; }
            public DateTime WindowStart { get; private set; }
            public short? Token { get; private set; }

            public CreateLoginTokenResult(int userId, int numberOfAttempts, DateTime windowStart, short? token) : this()
            {
                UserId = userId;
                NumberOfAttempts = numberOfAttempts;
                WindowStart = windowStart;
                Token = token;
            }
        }
        
        /// <summary>
        /// Asks the database for a numeric login token for the user. The attempt limit and window
        /// length go with it, and the current attempt count and window start come back as outputs.
        /// </summary>
        internal CreateLoginTokenResult CreateLoginToken(int userId, string ip, int maxAttempts, int windowLength)
        {
            // The token is SmallInt on the database side, so it always fits C# short, from -32768
            // to 32767.
            SqlParameter prmToken = SqlParameterEx.CreateOutput("@USL_LoginToken", SqlDbType.SmallInt);
            SqlParameter prmCurrentAttempts = new SqlParameter("@CurrentAttempts", SqlDbType.Int) { Direction = ParameterDirection.Output, Value = DBNull.Value };
            SqlParameter prmFailureWindowStart = new SqlParameter("@WindowStart", SqlDbType.DateTime) { Direction = ParameterDirection.Output, Value = DBNull.Value };

            ExecuteStoredProcedure<int>("dbo.Users_CreateLoginToken", r => r.ExecuteNonQuery(),
                new SqlParameter("@USR_UserId", userId),
                new SqlParameter("@USL_ClientIP", ip),
                prmToken,
                new SqlParameter("@MaxAttempts", maxAttempts),
                new SqlParameter("@WindowLength", windowLength),
                prmCurrentAttempts,
                prmFailureWindowStart
            );

            // The attempt count and window start are read with plain GetValue, with no fallback
            // passed as UpdateFailedValidateUser does; only the token is read as nullable.
            return new CreateLoginTokenResult(
                userId,
                SqlParameterEx.GetValue<int>(prmCurrentAttempts),
                SqlParameterEx.GetValue<DateTime>(prmFailureWindowStart),
                SqlParameterEx.GetValue<short?>(prmToken));
        }
        
        #endregion

        #region Users_UseLoginToken

        internal bool UseLoginToken(int userId, short token, string ip)
        {
            SqlParameter prmResult = SqlParameterEx.CreateOutput("@Result", SqlDbType.Bit);

            ExecuteStoredProcedure<int>("dbo.Users_UseLoginToken", r => r.ExecuteNonQuery(),
                new SqlParameter("@USR_UserId", userId),
                new SqlParameter("@USL_LoginToken", token),
                new SqlParameter("@ClientIP", ip),
                prmResult
            );

            return SqlParameterEx.GetValue<bool>(prmResult);
        }

        #endregion

        #region Users_RequestUserAccountRemove

        /// <summary>
        /// Works like RequestPasswordReset but opens an account-removal request. Here the database,
        /// not the caller, decides the expiry and returns it through an output.
        /// </summary>
        public UserRequestResult RequestUserAccountDelete(string login, string email, string ip)
        {
            var result = new UserRequestResult();

            SqlParameter prmToken1 = SqlParameterEx.CreateOutput("@URR_UserResetRequestId", SqlDbType.UniqueIdentifier);
            SqlParameter prmToken2 = SqlParameterEx.CreateOutput("@URR_UserResetRequestId2", SqlDbType.UniqueIdentifier);
            SqlParameter prmToken3 = SqlParameterEx.CreateOutput("@URR_UserResetRequestId3", SqlDbType.UniqueIdentifier);
            // SmallDateTime holds values to the minute, so the returned expiry has no seconds.
            SqlParameter prmValidTo = SqlParameterEx.CreateOutput("@URR_ValidTo", SqlDbType.SmallDateTime);
            SqlParameter prmUserId = SqlParameterEx.CreateOutput("@USR_UserId", SqlDbType.Int);

            ExecuteStoredProcedure<int>("dbo.Users_RequestUserAccountRemove", r => r.ExecuteNonQuery(),
                new SqlParameter("@USR_Login", login),
                new SqlParameter("@USR_Email", email),
                new SqlParameter("@URR_ClientIP", ip),
                prmToken1,
                prmToken2,
                prmToken3,
                prmValidTo,
                prmUserId
            );

            // As in RequestPasswordReset, a set first token is the sign of success; otherwise the
            // empty default result is returned.
            if (prmToken1.Value != null && !(prmToken1.Value is DBNull))
                result = new UserRequestResult(SqlParameterEx.GetValue<int>(prmUserId), login, email, ip,
                    SqlParameterEx.GetValue<Guid>(prmToken1), SqlParameterEx.GetValue<Guid>(prmToken2), SqlParameterEx.GetValue<Guid>(prmToken3),
                    SqlParameterEx.GetValue<DateTime>(prmValidTo));

            return result;
        }

        #endregion

        #region Users_RemoveAccount

        public bool RemoveAccount(Guid Token1, Guid Token2, Guid Token3, string ip, bool permanent)
        {
            SqlParameter prmResult = SqlParameterEx.CreateOutput("@Result", SqlDbType.Bit);

            ExecuteStoredProcedure<int>("dbo.Users_RemoveAccount", r => r.ExecuteNonQuery(),
                new SqlParameter("@URR_UserResetRequestId", Token1),
                new SqlParameter("@URR_UserResetRequestId2", Token2),
                new SqlParameter("@URR_UserResetRequestId3", Token3),
                new SqlParameter("@ClientIP", ip),
                new SqlParameter("@Permanent", permanent),
                prmResult
            );

            return SqlParameterEx.GetValue<bool>(prmResult);
        }

        #endregion
        
        #region Users_CreateRefreshToken

        /// <summary>
        /// Column and procedure names shared by the row mappers and *_Save methods below. Mappers
        /// look columns up by these strings, so renaming a database column means changing the
        /// matching constant here.
        /// </summary>
        private const string Column_AAC_AuthCodeId = "AAC_AuthCodeId";
        private const string Column_USR_UserId = "USR_UserId";
        private const string Column_AAC_AuthCode = "AAC_AuthCode";
        private const string Column_AAC_ExpirationDate = "AAC_ExpirationDate";
        private const string Column_AAC_DateCreated = "AAC_DateCreated";
        private const string spApiAuthCodes_Save = "[dbo].[ApiAuthCodes_Save]";
        private const string At = "@";
        /// <summary>
        /// Return code a *_Save procedure gives on success. Any other value makes the save method
        /// return false and leave the object's id untouched.
        /// </summary>
        private const int Result_Ok = 1;
        private const string Column_UAA_UserAccountAuthorityId = "UAA_UserAccountAuthorityId";
        private const string Column_UAA_Name = "UAA_Name";
        private const string Column_UAA_Type = "UAA_Type";
        private const string Column_UAA_IsEnabled = "UAA_IsEnabled";
        private const string Column_UAA_Order = "UAA_Order";
        private const string Column_UAA_EnableApiExposure = "UAA_EnableApiExposure";
        private const string Column_UAA_ScopeName = "UAA_ScopeName";
        private const string Column_UAA_Endpoint = "UAA_Endpoint";
        private const string Column_UAA_SharedSecret = "UAA_SharedSecret";
        private const string Column_UAA_ClientId = "UAA_ClientId";
        private const string Column_UAA_ClientSecret = "UAA_ClientSecret";
        private const string Column_UAA_Options = "UAA_Options";
        private const string Column_UAA_EnableCreateUser = "UAA_EnableCreateUser";
        private const string Column_UAA_EnableDeleteUser = "UAA_EnableDeleteUser";
        private const string Column_UAA_EnableChangePassword = "UAA_EnableChangePassword";
        private const string Column_UAA_EnableChangePasswordQuestionAndAnswer = "UAA_EnableChangePasswordQuestionAndAnswer";
        private const string Column_UAA_EnableFindUsersByEmail = "UAA_EnableFindUsersByEmail";
        private const string Column_UAA_EnableFindUsersByName = "UAA_EnableFindUsersByName";
        private const string Column_UAA_EnableGetAllUsers = "UAA_EnableGetAllUsers";
        private const string Column_UAA_EnableGetPassword = "UAA_EnableGetPassword";
        private const string Column_UAA_EnableGetUserNameByEmail = "UAA_EnableGetUserNameByEmail";
        private const string Column_UAA_EnableResetPassword = "UAA_EnableResetPassword";
        private const string Column_UAA_EnableUnlockUser = "UAA_EnableUnlockUser";
        private const string Column_UAA_EnableUpdateUser = "UAA_EnableUpdateUser";
        private const string Column_UAA_EnableValidateUser = "UAA_EnableValidateUser";
        private const string Column_UAR_RoleMappingId = "UAR_RoleMappingId";
        private const string Column_UAR_Name = "UAR_Name";
        private const string Column_UAR_Description = "UAR_Description";
        private const string Column_URO_UserRoleId = "URO_UserRoleId";
        private const string Column_UAR_IsEnabled = "UAR_IsEnabled";
        private const string Column_UAM_UserAttributeMappingId = "UAM_UserAttributeMappingId";
        private const string Column_UAM_Name = "UAM_Name";
        private const string Column_UAM_Description = "UAM_Description";
        private const string Column_UAT_UserAttributeId = "UAT_UserAttributeId";
        private const string Column_UAM_IsEnabled = "UAM_IsEnabled";
        private const string spUsersAccountAuthorities_Save = "[dbo].[UsersAccountAuthorities_Save]";
        private const string spUsersAccountAuthorities_RolesMappings_Save = "[dbo].[UsersAccountAuthorities_RolesMappings_Save]";
        private const string spUsersAccountAuthorities_UserAttributesMappings_Save = "[dbo].[UsersAccountAuthorities_UserAttributesMappings_Save]";
        private const string Column_UEA_UsersExternalAuthenticationClientId = "UEA_UsersExternalAuthenticationClientId";
        private const string Column_UEA_Name = "UEA_Name";
        private const string Column_UEA_IsEnabled = "UEA_IsEnabled";
        private const string Column_UEA_AllowGrantType_AuthorizationCode = "UEA_AllowGrantType_AuthorizationCode";
        private const string Column_UEA_AllowGrantType_Password = "UEA_AllowGrantType_Password";
        private const string Column_UEA_AllowGrantType_ClientCredentials = "UEA_AllowGrantType_ClientCredentials";
        private const string Column_UEA_SharedSecret = "UEA_SharedSecret";
        private const string Column_UEA_ClientId = "UEA_ClientId";
        private const string Column_UEA_ClientSecret = "UEA_ClientSecret";
        private const string Column_UEA_Options = "UEA_Options";
        private const string Column_UEA_EnableCreateUser = "UEA_EnableCreateUser";
        private const string Column_UEA_EnableDeleteUser = "UEA_EnableDeleteUser";
        private const string Column_UEA_EnableChangePassword = "UEA_EnableChangePassword";
        private const string Column_UEA_EnableChangePasswordQuestionAndAnswer = "UEA_EnableChangePasswordQuestionAndAnswer";
        private const string Column_UEA_EnableFindUsersByEmail = "UEA_EnableFindUsersByEmail";
        private const string Column_UEA_EnableFindUsersByName = "UEA_EnableFindUsersByName";
        private const string Column_UEA_EnableGetAllUsers = "UEA_EnableGetAllUsers";
        private const string Column_UEA_EnableGetPassword = "UEA_EnableGetPassword";
        private const string Column_UEA_EnableGetUserNameByEmail = "UEA_EnableGetUserNameByEmail";
        private const string Column_UEA_EnableResetPassword = "UEA_EnableResetPassword";
        private const string Column_UEA_EnableUnlockUser = "UEA_EnableUnlockUser";
        private const string Column_UEA_EnableUpdateUser = "UEA_EnableUpdateUser";
        private const string Column_UEA_EnableValidateUser = "UEA_EnableValidateUser";
        private const string Column_UEA_RequireClientSecretForAuthCode = "UEA_RequireClientSecretForAuthCode";
        private const string Column_UEA_EnableGetUserById = "UEA_EnableGetUserById";
        private const string Column_UEA_EnableGetUserByUsername = "UEA_EnableGetUserByUsername";
        private const string Column_UCU_UrlId = "UCU_UrlId";
        private const string Column_UCU_Url = "UCU_Url";
        private const string spUsersExternalAuthenticationClients_Save = "[dbo].[UsersExternalAuthenticationClients_Save]";

        /// <summary>
        /// Stores a refresh token and its access token. Either a user id or a statistics user id
        /// may be null, and each null is sent as NULL. The deleteExistingTokens flag is passed on
        /// for the procedure to act on.
        /// </summary>
        public bool CreateRefreshToken(int? userId, Guid? statisticsUserId, string deviceId, string refreshTokenHash,
            DateTime refreshTokenExpirationDate, string accessTokenHash, DateTime accessTokenExpirationDate,
            int? clientId, string authCode, bool deleteExistingTokens)
        {
            // The parameter built by CreateReturn carries the new token id; a value above zero is
            // treated as success.
            SqlParameter prmNewId = CreateReturn(SqlDbType.Int);

            // Device id and auth code are blanked with IsNullOrWhiteSpace, so "   " is sent as
            // NULL here, whereas CreateUser would keep such a string.
            ExecuteStoredProcedure<int>("dbo.Users_CreateRefreshToken", r => r.ExecuteNonQuery(),
                new SqlParameter("@USR_UserId", userId ?? (object)DBNull.Value),
                new SqlParameter("@STU_UserId", statisticsUserId ?? (object)DBNull.Value),
                new SqlParameter("@RTK_DeviceId", !string.IsNullOrWhiteSpace(deviceId) ? deviceId : (object)DBNull.Value),
                new SqlParameter("@RTK_TokenHash", refreshTokenHash),
                new SqlParameter("@RTK_ExpirationDate", refreshTokenExpirationDate),
                new SqlParameter("@ATK_TokenHash", accessTokenHash),
                new SqlParameter("@ATK_ExpirationDate", accessTokenExpirationDate),
                new SqlParameter("@UEA_UsersExternalAuthenticationClientId", clientId ?? (object)DBNull.Value),
                new SqlParameter("@AAC_AuthCode", !string.IsNullOrWhiteSpace(authCode) ? authCode : (object)DBNull.Value),
                new SqlParameter("@DeleteExistingTokens", deleteExistingTokens),
                prmNewId
            );

            return SqlParameterEx.GetValue<int>(prmNewId) > 0;
        }

        #endregion

        #region Users_CreateAccessToken

        /// <summary>
        /// Stores an access token, optionally linked to a refresh token, client and auth code.
        /// Missing links are sent as NULL, and success again means a new id above zero.
        /// </summary>
        public bool CreateAccessToken(string hash, DateTime expirationDate, int? refreshTokenId, int? clientId, string authCode, bool deleteExistingTokens)
        {
            SqlParameter prmNewId = CreateReturn(SqlDbType.Int);

            ExecuteStoredProcedure<int>("dbo.Users_CreateAccessToken", r => r.ExecuteNonQuery(),
                new SqlParameter("@RTK_RefreshTokenId", refreshTokenId ?? (object)DBNull.Value),
                new SqlParameter("@ATK_TokenHash", hash),
                new SqlParameter("@ATK_ExpirationDate", expirationDate),
                new SqlParameter("@UEA_UsersExternalAuthenticationClientId", clientId ?? (object)DBNull.Value),
                new SqlParameter("@AAC_AuthCode", !string.IsNullOrWhiteSpace(authCode) ? authCode : (object)DBNull.Value),
                new SqlParameter("@DeleteExistingTokens", deleteExistingTokens),
                prmNewId
            );

            return SqlParameterEx.GetValue<int>(prmNewId) > 0;
        }

        #endregion

        #region Users_GetValidRefreshTokenId

        /// <summary>
        /// Looks up a refresh token id matching the hash and the optional user, device and client.
        /// The nullable result lets callers tell a missing token from a real id.
        /// </summary>
        public int? GetValidRefreshTokenId(int? userId, Guid? statisticsUserId, string deviceId, string hash, int? clientId)
        {
            SqlParameter prmTokenId = CreateReturn(SqlDbType.Int);

            ExecuteStoredProcedure<int>("dbo.Users_GetValidRefreshTokenId", r => r.ExecuteNonQuery(),
                new SqlParameter("@USR_UserId", userId ?? (object)DBNull.Value),
                new SqlParameter("@STU_UserId", statisticsUserId ?? (object)DBNull.Value),
                new SqlParameter("@RTK_TokenHash", hash ?? (object)DBNull.Value),
                new SqlParameter("@RTK_DeviceId", !string.IsNullOrWhiteSpace(deviceId) ? deviceId : (object)DBNull.Value),
                new SqlParameter("@UEA_UsersExternalAuthenticationClientId", clientId ?? (object)DBNull.Value),
                prmTokenId
            );

            // Read as int? so that an unset return value maps to null instead of 0.
            return SqlParameterEx.GetValue<int?>(prmTokenId);
        }

        #endregion

        #region Users_DeleteRefreshToken

        /// <summary>
        /// Uses the same matching parameters as GetValidRefreshTokenId but deletes instead of
        /// returning. No count is returned, so a missing token passes without notice.
        /// </summary>
        public void DeleteRefreshToken(int? userId, Guid? statisticsUserId, string deviceId, string hash, int? clientId)
        {
            ExecuteStoredProcedure<int>("dbo.Users_DeleteRefreshToken", r => r.ExecuteNonQuery(),
                new SqlParameter("@USR_UserId", userId ?? (object)DBNull.Value),
                new SqlParameter("@STU_UserId", statisticsUserId ?? (object)DBNull.Value),
                new SqlParameter("@RTK_TokenHash", hash ?? (object)DBNull.Value),
                new SqlParameter("@RTK_DeviceId", !string.IsNullOrWhiteSpace(deviceId) ? deviceId : (object)DBNull.Value),
                new SqlParameter("@UEA_UsersExternalAuthenticationClientId", clientId ?? (object)DBNull.Value)
            );
        }

        #endregion

        #region Users_IsAccessTokenValid

        /// <summary>
        /// Counts the access tokens matching the hash and the optional user and device; any count
        /// above zero means valid.
        /// </summary>
        public bool IsAccessTokenValid(int? userId, Guid? statisticsUserId, string deviceId, string hash)
        {
            SqlParameter prmNumberOfTokens = CreateReturn(SqlDbType.Int);

            ExecuteStoredProcedure<int>("dbo.Users_IsAccessTokenValid", r => r.ExecuteNonQuery(),
                new SqlParameter("@USR_UserId", userId ?? (object)DBNull.Value),
                new SqlParameter("@STU_UserId", statisticsUserId ?? (object)DBNull.Value),
                new SqlParameter("@ATK_TokenHash", hash),
                new SqlParameter("@ATK_DeviceId", !string.IsNullOrWhiteSpace(deviceId) ? deviceId : (object)DBNull.Value),
                prmNumberOfTokens
            );

            // An unset return value becomes 0 and gives false; for example, null gives false and 2
            // gives true.
            return (SqlParameterEx.GetValue<int?>(prmNumberOfTokens) ?? 0) > 0;
        }

        #endregion

        #region ApiAuthCodes_Get

        /// <summary>
        /// Finds an auth code by its text and by the public client id. The subquery turns
        /// UEA_ClientId into the internal client key, and getdate() leaves out codes whose expiry
        /// is not later than the database server's current time. FirstOrDefault yields null when no
        /// row matches.
        /// </summary>
        public ApiAuthCode ApiAuthCode_Get(string code, string clientId) => GetDataTable(@"SELECT * FROM [dbo].[ApiAuthCodes] WHERE [dbo].[ApiAuthCodes].[AAC_ExpirationDate] > getdate()
                                              AND AAC_AuthCode = @AAC_AuthCode AND UEA_UsersExternalAuthenticationClientId IN
                                              (SELECT dbo.UsersExternalAuthenticationClients.UEA_UsersExternalAuthenticationClientId 
                                               FROM dbo.UsersExternalAuthenticationClients WHERE UEA_ClientId = @UEA_ClientId)",
                false,
                new SqlParameter("@AAC_AuthCode", code),
                new SqlParameter("@UEA_ClientId", clientId))
            .AsEnumerable()
            .Select(dataRow => ApiAuthCode_GetFromDataRow(dataRow))
            .FirstOrDefault();

        /// <summary>
        /// Turns one ApiAuthCodes row into an ApiAuthCode. The user id is the only column checked
        /// for NULL. The date columns are cast directly, so they must hold DateTime values.
        /// </summary>
        private ApiAuthCode ApiAuthCode_GetFromDataRow(DataRow dataRow)
        {
            // Declared long? but always filled by Convert.ToInt64, so a mapped object never has a
            // null id.
            long? authCodeId = Convert.ToInt64(dataRow[Column_AAC_AuthCodeId]);
            int clientId = Convert.ToInt32(dataRow[Column_UEA_UsersExternalAuthenticationClientId]);
            int? userId = dataRow.IsNull(Column_USR_UserId) ? default(int?) : Convert.ToInt32(dataRow[Column_USR_UserId]);
            string authCode = Convert.ToString(dataRow[Column_AAC_AuthCode]);
            DateTime expirationDate = ((DateTime)(dataRow[Column_AAC_ExpirationDate]));
            DateTime dateCreated = ((DateTime)(dataRow[Column_AAC_DateCreated]));

            return new ApiAuthCode(authCodeId, clientId, userId, authCode, expirationDate, dateCreated);
        }

        /// <summary>
        /// Returns every stored auth code, expired ones included, with no filter and no parameters.
        /// </summary>
        public List<ApiAuthCode> ApiAuthCode_Get() => GetDataTable(@"SELECT * FROM [dbo].[ApiAuthCodes];",
                false,
                    null)
                .AsEnumerable()
                .Select(dataRow => ApiAuthCode_GetFromDataRow(dataRow))
                .ToList();

        /// <summary>
        /// Looks up by the numeric key and does not check expiry, unlike the lookup by code and
        /// client.
        /// </summary>
        public ApiAuthCode ApiAuthCode_GetByAuthCodeId(long AuthCodeId) => GetDataTable(@"SELECT * FROM [dbo].[ApiAuthCodes] WHERE [dbo].[ApiAuthCodes].[AAC_AuthCodeId] = @AAC_AuthCodeId;",
                false,
                new SqlParameter("@AAC_AuthCodeId", AuthCodeId))
            .AsEnumerable()
            .Select(dataRow => ApiAuthCode_GetFromDataRow(dataRow))
            .FirstOrDefault();
        #endregion

        #region ApiAuthCodes_Save

        /// <summary>
        /// Inserts or updates an auth code through one procedure. A null AuthCodeId is sent as
        /// NULL, and on success the id from the database is written into the object, so a new
        /// object gains its key.
        /// </summary>
        public bool ApiAuthCode_Save(ApiAuthCode objApiAuthCode, SqlTransactionContainer transaction = null)
        {
            // InputOutput carries the current id in and the stored id back out through the same
            // parameter.
            SqlParameter prmAuthCodeId = new SqlParameter
            {
                ParameterName = "@AAC_AuthCodeId",
                Direction = ParameterDirection.InputOutput,
                SqlDbType = SqlDbType.BigInt,
                Value = objApiAuthCode.AuthCodeId != null ? objApiAuthCode.AuthCodeId : (object)DBNull.Value
            };

            // This ExecuteStoredProcedure overload returns SpReturn, whose ReturnValue is compared
            // with Result_Ok below.
            SpReturn rntValue = ExecuteStoredProcedure(spApiAuthCodes_Save, transaction,
                prmAuthCodeId,
                new SqlParameter("@UEA_UsersExternalAuthenticationClientId", objApiAuthCode.UsersExternalAuthenticationClientId),
                new SqlParameter("@USR_UserId", objApiAuthCode.UserId != null ? objApiAuthCode.UserId : (object)DBNull.Value),
                new SqlParameter("@AAC_AuthCode", objApiAuthCode.AuthCode),
                new SqlParameter("@AAC_ExpirationDate", objApiAuthCode.ExpirationDate),
                new SqlParameter("@AAC_DateCreated", objApiAuthCode.DateCreated)
                );

            // Only a return of exactly 1 counts as saved; in that case the output id is converted
            // to long and stored on the object.
            if (rntValue.ReturnValue == Result_Ok)
            {
                objApiAuthCode.AuthCodeId = Convert.ToInt64(prmAuthCodeId.Value);
                return true;
            }
            else
                return false;
        }

        #endregion

        #region UsersAccountAuthorities_Get

        /// <summary>
        /// Maps one UsersAccountAuthorities row. NULL text columns become string.Empty, not null,
        /// and the Save method turns only null into DBNull, so such a value saved back unchanged is
        /// stored as an empty string.
        /// </summary>
        private UsersAccountAuthorities UsersAccountAuthorities_GetFromDataRow(DataRow dataRow) => new UsersAccountAuthorities(
                (int?)Convert.ToInt32(dataRow[Column_UAA_UserAccountAuthorityId]),
                Convert.ToString(dataRow[Column_UAA_Name]),
                Convert.ToString(dataRow[Column_UAA_Type]),
                Convert.ToBoolean(dataRow[Column_UAA_IsEnabled]),
                Convert.ToInt32(dataRow[Column_UAA_Order]),
                Convert.ToBoolean(dataRow[Column_UAA_EnableApiExposure]),
                dataRow.IsNull(Column_UAA_ScopeName) ? string.Empty : Convert.ToString(dataRow[Column_UAA_ScopeName]),
                dataRow.IsNull(Column_UAA_Endpoint) ? string.Empty : Convert.ToString(dataRow[Column_UAA_Endpoint]),
                dataRow.IsNull(Column_UAA_SharedSecret) ? string.Empty : Convert.ToString(dataRow[Column_UAA_SharedSecret]),
                dataRow.IsNull(Column_UAA_ClientId) ? string.Empty : Convert.ToString(dataRow[Column_UAA_ClientId]),
                dataRow.IsNull(Column_UAA_ClientSecret) ? string.Empty : Convert.ToString(dataRow[Column_UAA_ClientSecret]),
                dataRow.IsNull(Column_UAA_Options) ? string.Empty : Convert.ToString(dataRow[Column_UAA_Options]),
                Convert.ToBoolean(dataRow[Column_UAA_EnableCreateUser]),
                Convert.ToBoolean(dataRow[Column_UAA_EnableDeleteUser]),
                Convert.ToBoolean(dataRow[Column_UAA_EnableChangePassword]),
                Convert.ToBoolean(dataRow[Column_UAA_EnableChangePasswordQuestionAndAnswer]),
                Convert.ToBoolean(dataRow[Column_UAA_EnableFindUsersByEmail]),
                Convert.ToBoolean(dataRow[Column_UAA_EnableFindUsersByName]),
                Convert.ToBoolean(dataRow[Column_UAA_EnableGetAllUsers]),
                Convert.ToBoolean(dataRow[Column_UAA_EnableGetPassword]),
                Convert.ToBoolean(dataRow[Column_UAA_EnableGetUserNameByEmail]),
                Convert.ToBoolean(dataRow[Column_UAA_EnableResetPassword]),
                Convert.ToBoolean(dataRow[Column_UAA_EnableUnlockUser]),
                Convert.ToBoolean(dataRow[Column_UAA_EnableUpdateUser]),
                Convert.ToBoolean(dataRow[Column_UAA_EnableValidateUser])
                );

        /// <summary>
        /// Loads every authority row in one query, with no ordering applied here.
        /// </summary>
        public List<UsersAccountAuthorities> UsersAccountAuthorities_Get() => GetDataTable(@"SELECT * FROM [dbo].[UsersAccountAuthorities];",
                false,
                    null)
                .AsEnumerable()
                .Select(dataRow => UsersAccountAuthorities_GetFromDataRow(dataRow))
                .ToList();

        /// <summary>
        /// Returns the authority with that key, or null when none exists.
        /// </summary>
        public UsersAccountAuthorities UsersAccountAuthorities_GetByUserAccountAuthorityId(int UserAccountAuthorityId) => GetDataTable(@"SELECT * FROM [dbo].[UsersAccountAuthorities] WHERE [dbo].[UsersAccountAuthorities].[UAA_UserAccountAuthorityId] = @UAA_UserAccountAuthorityId;",
                false,
                new SqlParameter("@UAA_UserAccountAuthorityId", UserAccountAuthorityId))
            .AsEnumerable()
            .Select(dataRow => UsersAccountAuthorities_GetFromDataRow(dataRow))
            .FirstOrDefault();

        #endregion

        #region UsersAccountAuthorities_Save

        /// <summary>
        /// Saves all authority fields at once. A null id is sent as NULL, and on a Result_Ok return
        /// the stored id is copied back onto the object.
        /// </summary>
        public bool UsersAccountAuthorities_Save(UsersAccountAuthorities objUsersAccountAuthorities, SqlTransactionContainer transaction = null)
        {
            // The id goes in as InputOutput so that one parameter carries both the current key and
            // the key the procedure settles on.
            SqlParameter prmUserAccountAuthorityId = new SqlParameter
            {
                ParameterName = "@UAA_UserAccountAuthorityId",
                Direction = ParameterDirection.InputOutput,
                SqlDbType = SqlDbType.Int,
                Value = objUsersAccountAuthorities.UserAccountAuthorityId != null ? objUsersAccountAuthorities.UserAccountAuthorityId : (object)DBNull.Value
            };

            // Only the text settings are null-checked here; every Enable* flag and Order are sent
            // as they are.
            SpReturn rntValue = ExecuteStoredProcedure(spUsersAccountAuthorities_Save, transaction,
                prmUserAccountAuthorityId,
                new SqlParameter("@UAA_Name", objUsersAccountAuthorities.Name),
                new SqlParameter("@UAA_Type", objUsersAccountAuthorities.Type),
                new SqlParameter("@UAA_IsEnabled", objUsersAccountAuthorities.IsEnabled),
                new SqlParameter("@UAA_Order", objUsersAccountAuthorities.Order),
                new SqlParameter("@UAA_EnableApiExposure", objUsersAccountAuthorities.EnableApiExposure),
                new SqlParameter("@UAA_ScopeName", objUsersAccountAuthorities.ScopeName != null ? objUsersAccountAuthorities.ScopeName : (object)DBNull.Value),
                new SqlParameter("@UAA_Endpoint", objUsersAccountAuthorities.Endpoint != null ? objUsersAccountAuthorities.Endpoint : (object)DBNull.Value),
                new SqlParameter("@UAA_SharedSecret", objUsersAccountAuthorities.SharedSecret != null ? objUsersAccountAuthorities.SharedSecret : (object)DBNull.Value),
                new SqlParameter("@UAA_ClientId", objUsersAccountAuthorities.ClientId != null ? objUsersAccountAuthorities.ClientId : (object)DBNull.Value),
                new SqlParameter("@UAA_ClientSecret", objUsersAccountAuthorities.ClientSecret != null ? objUsersAccountAuthorities.ClientSecret : (object)DBNull.Value),
                new SqlParameter("@UAA_Options", objUsersAccountAuthorities.Options != null ? objUsersAccountAuthorities.Options : (object)DBNull.Value),
                new SqlParameter("@UAA_EnableCreateUser", objUsersAccountAuthorities.EnableCreateUser),
                new SqlParameter("@UAA_EnableDeleteUser", objUsersAccountAuthorities.EnableDeleteUser),
                new SqlParameter("@UAA_EnableChangePassword", objUsersAccountAuthorities.EnableChangePassword),
                new SqlParameter("@UAA_EnableChangePasswordQuestionAndAnswer", objUsersAccountAuthorities.EnableChangePasswordQuestionAndAnswer),
                new SqlParameter("@UAA_EnableFindUsersByEmail", objUsersAccountAuthorities.EnableFindUsersByEmail),
                new SqlParameter("@UAA_EnableFindUsersByName", objUsersAccountAuthorities.EnableFindUsersByName),
                new SqlParameter("@UAA_EnableGetAllUsers", objUsersAccountAuthorities.EnableGetAllUsers),
                new SqlParameter("@UAA_EnableGetPassword", objUsersAccountAuthorities.EnableGetPassword),
                new SqlParameter("@UAA_EnableGetUserNameByEmail", objUsersAccountAuthorities.EnableGetUserNameByEmail),
                new SqlParameter("@UAA_EnableResetPassword", objUsersAccountAuthorities.EnableResetPassword),
                new SqlParameter("@UAA_EnableUnlockUser", objUsersAccountAuthorities.EnableUnlockUser),
                new SqlParameter("@UAA_EnableUpdateUser", objUsersAccountAuthorities.EnableUpdateUser),
                new SqlParameter("@UAA_EnableValidateUser", objUsersAccountAuthorities.EnableValidateUser)
                );

            // Same success rule as ApiAuthCode_Save: exactly Result_Ok writes the id back;
            // anything else returns false.
            if (rntValue.ReturnValue == Result_Ok)
            {
                objUsersAccountAuthorities.UserAccountAuthorityId = Convert.ToInt32(prmUserAccountAuthorityId.Value);
                return true;
            }
            else
                return false;
        }

        #endregion

        #region UsersAccountAuthorities_RolesMappings_Get

        /// <summary>
        /// Maps a role-mapping row: its own id, the owning authority, a name, an optional
        /// description that reads as string.Empty when NULL, the local user role id and the enabled
        /// flag.
        /// </summary>
        private UsersAccountAuthorities_RolesMappings UsersAccountAuthorities_RolesMappings_GetFromDataRow(DataRow dataRow) => new UsersAccountAuthorities_RolesMappings(
                (int?)Convert.ToInt32(dataRow[Column_UAR_RoleMappingId]),
                Convert.ToInt32(dataRow[Column_UAA_UserAccountAuthorityId]),
                Convert.ToString(dataRow[Column_UAR_Name]),
                dataRow.IsNull(Column_UAR_Description) ? string.Empty : Convert.ToString(dataRow[Column_UAR_Description]),
                Convert.ToInt32(dataRow[Column_URO_UserRoleId]),
                Convert.ToBoolean(dataRow[Column_UAR_IsEnabled])
                );

        /// <summary>
        /// Returns all role mappings across every authority; filtering by authority is left to the
        /// caller.
        /// </summary>
        public List<UsersAccountAuthorities_RolesMappings> UsersAccountAuthorities_RolesMappings_Get() => GetDataTable(@"SELECT * FROM [dbo].[UsersAccountAuthorities_RolesMappings];",
                false,
                    null)
                .AsEnumerable()
                .Select(dataRow => UsersAccountAuthorities_RolesMappings_GetFromDataRow(dataRow))
                .ToList();

        /// <summary>
        /// Lookup by role-mapping key; null when absent.
        /// </summary>
        public UsersAccountAuthorities_RolesMappings UsersAccountAuthorities_RolesMappings_GetByRoleMappingId(int RoleMappingId) => GetDataTable(@"SELECT * FROM [dbo].[UsersAccountAuthorities_RolesMappings] WHERE [dbo].[UsersAccountAuthorities_RolesMappings].[UAR_RoleMappingId] = @UAR_RoleMappingId;",
                false,
                new SqlParameter("@UAR_RoleMappingId", RoleMappingId))
            .AsEnumerable()
            .Select(dataRow => UsersAccountAuthorities_RolesMappings_GetFromDataRow(dataRow))
            .FirstOrDefault();

        #endregion

        #region UsersAccountAuthorities_RolesMappings_Save

        /// <summary>
        /// Follows the same InputOutput-id pattern as the other *_Save methods. Only a null
        /// Description is sent as NULL.
        /// </summary>
        public bool UsersAccountAuthorities_RolesMappings_Save(UsersAccountAuthorities_RolesMappings objUsersAccountAuthorities_RolesMappings, SqlTransactionContainer transaction = null)
        {
            SqlParameter prmRoleMappingId = new SqlParameter
            {
                ParameterName = "@UAR_RoleMappingId",
                Direction = ParameterDirection.InputOutput,
                SqlDbType = SqlDbType.Int,
                Value = objUsersAccountAuthorities_RolesMappings.RoleMappingId != null ? objUsersAccountAuthorities_RolesMappings.RoleMappingId : (object)DBNull.Value
            };

            // Authority id and user role id are plain ints, so they must point at rows that
            // already exist.
            SpReturn rntValue = ExecuteStoredProcedure(spUsersAccountAuthorities_RolesMappings_Save, transaction,
                prmRoleMappingId,
                new SqlParameter("@UAA_UserAccountAuthorityId", objUsersAccountAuthorities_RolesMappings.UserAccountAuthorityId),
                new SqlParameter("@UAR_Name", objUsersAccountAuthorities_RolesMappings.Name),
                new SqlParameter("@UAR_Description", objUsersAccountAuthorities_RolesMappings.Description != null ? objUsersAccountAuthorities_RolesMappings.Description : (object)DBNull.Value),
                new SqlParameter("@URO_UserRoleId", objUsersAccountAuthorities_RolesMappings.UserRoleId),
                new SqlParameter("@UAR_IsEnabled", objUsersAccountAuthorities_RolesMappings.IsEnabled)
                );

            // The id is written back to the object only on Result_Ok.
            if (rntValue.ReturnValue == Result_Ok)
            {
                objUsersAccountAuthorities_RolesMappings.RoleMappingId = Convert.ToInt32(prmRoleMappingId.Value);
                return true;
            }
            else
                return false;
        }

        #endregion

        #region UsersAccountAuthorities_UserAttributesMappings_Get

        /// <summary>
        /// Maps an attribute-mapping row the same way the role mapper does, with a user attribute
        /// id in place of a role id.
        /// </summary>
        private UsersAccountAuthorities_UserAttributesMappings UsersAccountAuthorities_UserAttributesMappings_GetFromDataRow(DataRow dataRow) => new UsersAccountAuthorities_UserAttributesMappings(
                (int?)Convert.ToInt32(dataRow[Column_UAM_UserAttributeMappingId]),
                Convert.ToInt32(dataRow[Column_UAA_UserAccountAuthorityId]),
                Convert.ToString(dataRow[Column_UAM_Name]),
                dataRow.IsNull(Column_UAM_Description) ? string.Empty : Convert.ToString(dataRow[Column_UAM_Description]),
                Convert.ToInt32(dataRow[Column_UAT_UserAttributeId]),
                Convert.ToBoolean(dataRow[Column_UAM_IsEnabled])
                );

        /// <summary>
        /// Loads every attribute mapping of every authority in one query.
        /// </summary>
        public List<UsersAccountAuthorities_UserAttributesMappings> UsersAccountAuthorities_UserAttributesMappings_Get() => GetDataTable(@"SELECT * FROM [dbo].[UsersAccountAuthorities_UserAttributesMappings];",
                false,
                    null)
                .AsEnumerable()
                .Select(dataRow => UsersAccountAuthorities_UserAttributesMappings_GetFromDataRow(dataRow))
                .ToList();

        /// <summary>
        /// Lookup by attribute-mapping key; returns null when absent.
        /// </summary>
        public UsersAccountAuthorities_UserAttributesMappings UsersAccountAuthorities_UserAttributesMappings_GetByUserAttributeMappingId(int UserAttributeMappingId) => GetDataTable(@"SELECT * FROM [dbo].[UsersAccountAuthorities_UserAttributesMappings] WHERE [dbo].[UsersAccountAuthorities_UserAttributesMappings].[UAM_UserAttributeMappingId] = @UAM_UserAttributeMappingId;",
                false,
                new SqlParameter("@UAM_UserAttributeMappingId", UserAttributeMappingId))
            .AsEnumerable()
            .Select(dataRow => UsersAccountAuthorities_UserAttributesMappings_GetFromDataRow(dataRow))
            .FirstOrDefault();

        #endregion

        #region UsersAccountAuthorities_UserAttributesMappings_Save

        /// <summary>
        /// Saves one attribute mapping with the shared InputOutput pattern, writing the stored id
        /// back on success.
        /// </summary>
        public bool UsersAccountAuthorities_UserAttributesMappings_Save(UsersAccountAuthorities_UserAttributesMappings objUsersAccountAuthorities_UserAttributesMappings, SqlTransactionContainer transaction = null)
        {
            SqlParameter prmUserAttributeMappingId = new SqlParameter
            {
                ParameterName = "@UAM_UserAttributeMappingId",
                Direction = ParameterDirection.InputOutput,
                SqlDbType = SqlDbType.Int,
                Value = objUsersAccountAuthorities_UserAttributesMappings.UserAttributeMappingId != null ? objUsersAccountAuthorities_UserAttributesMappings.UserAttributeMappingId : (object)DBNull.Value
            };

            SpReturn rntValue = ExecuteStoredProcedure(spUsersAccountAuthorities_UserAttributesMappings_Save, transaction,
                prmUserAttributeMappingId,
                new SqlParameter("@UAA_UserAccountAuthorityId", objUsersAccountAuthorities_UserAttributesMappings.UserAccountAuthorityId),
                new SqlParameter("@UAM_Name", objUsersAccountAuthorities_UserAttributesMappings.Name),
                new SqlParameter("@UAM_Description", objUsersAccountAuthorities_UserAttributesMappings.Description != null ? objUsersAccountAuthorities_UserAttributesMappings.Description : (object)DBNull.Value),
                new SqlParameter("@UAT_UserAttributeId", objUsersAccountAuthorities_UserAttributesMappings.UserAttributeId),
                new SqlParameter("@UAM_IsEnabled", objUsersAccountAuthorities_UserAttributesMappings.IsEnabled)
                );

            // Any return other than Result_Ok leaves UserAttributeMappingId as it was.
            if (rntValue.ReturnValue == Result_Ok)
            {
                objUsersAccountAuthorities_UserAttributesMappings.UserAttributeMappingId = Convert.ToInt32(prmUserAttributeMappingId.Value);
                return true;
            }
            else
                return false;
        }

        #endregion
        
        #region UsersExternalAuthenticationClients_Get

        /// <summary>
        /// Turns one external-client row into a UsersExternalAuthenticationClients object. Every
        /// field is read into a local first and then passed to the constructor in that order, so a
        /// new column needs both a local and a constructor argument in matching position.
        /// </summary>
        private UsersExternalAuthenticationClients UsersExternalAuthenticationClients_GetFromDataRow(DataRow dataRow)
        {
            int? usersExternalAuthenticationClientId = (int?)Convert.ToInt32(dataRow[Column_UEA_UsersExternalAuthenticationClientId]);
            string name = Convert.ToString(dataRow[Column_UEA_Name]);
            bool isEnabled = Convert.ToBoolean(dataRow[Column_UEA_IsEnabled]);
            bool allowGrantType_AuthorizationCode = Convert.ToBoolean(dataRow[Column_UEA_AllowGrantType_AuthorizationCode]);
            bool allowGrantType_Password = Convert.ToBoolean(dataRow[Column_UEA_AllowGrantType_Password]);
            bool allowGrantType_ClientCredentials = Convert.ToBoolean(dataRow[Column_UEA_AllowGrantType_ClientCredentials]);
            // Secrets, ids and options that are NULL read as string.Empty, just as the authority
            // mapper does.
            string sharedSecret = dataRow.IsNull(Column_UEA_SharedSecret) ? string.Empty : Convert.ToString(dataRow[Column_UEA_SharedSecret]);
            string clientId = dataRow.IsNull(Column_UEA_ClientId) ? string.Empty : Convert.ToString(dataRow[Column_UEA_ClientId]);
            string clientSecret = dataRow.IsNull(Column_UEA_ClientSecret) ? string.Empty : Convert.ToString(dataRow[Column_UEA_ClientSecret]);
            string options = dataRow.IsNull(Column_UEA_Options) ? string.Empty : Convert.ToString(dataRow[Column_UEA_Options]);
            bool enableCreateUser = Convert.ToBoolean(dataRow[Column_UEA_EnableCreateUser]);
            bool enableDeleteUser = Convert.ToBoolean(dataRow[Column_UEA_EnableDeleteUser]);
            bool enableChangePassword = Convert.ToBoolean(dataRow[Column_UEA_EnableChangePassword]);
            bool enableChangePasswordQuestionAndAnswer = Convert.ToBoolean(dataRow[Column_UEA_EnableChangePasswordQuestionAndAnswer]);
            bool enableFindUsersByEmail = Convert.ToBoolean(dataRow[Column_UEA_EnableFindUsersByEmail]);
            bool enableFindUsersByName = Convert.ToBoolean(dataRow[Column_UEA_EnableFindUsersByName]);
            bool enableGetAllUsers = Convert.ToBoolean(dataRow[Column_UEA_EnableGetAllUsers]);
            bool enableGetPassword = Convert.ToBoolean(dataRow[Column_UEA_EnableGetPassword]);
            bool enableGetUserNameByEmail = Convert.ToBoolean(dataRow[Column_UEA_EnableGetUserNameByEmail]);
            bool enableResetPassword = Convert.ToBoolean(dataRow[Column_UEA_EnableResetPassword]);
            bool enableUnlockUser = Convert.ToBoolean(dataRow[Column_UEA_EnableUnlockUser]);
            bool enableUpdateUser = Convert.ToBoolean(dataRow[Column_UEA_EnableUpdateUser]);
            bool enableValidateUser = Convert.ToBoolean(dataRow[Column_UEA_EnableValidateUser]);
            bool requireClientSecretForAuthCode = Convert.ToBoolean(dataRow[Column_UEA_RequireClientSecretForAuthCode]);
            // The linked user id is the only nullable numeric column here; NULL becomes a null
            // int? instead of 0.
            int? userId = dataRow.IsNull(Column_USR_UserId) ? default(int?) : Convert.ToInt32(dataRow[Column_USR_UserId]);
            bool enableGetUserById = Convert.ToBoolean(dataRow[Column_UEA_EnableGetUserById]);
            bool enableGetUserByUsername = Convert.ToBoolean(dataRow[Column_UEA_EnableGetUserByUsername]);

            return new UsersExternalAuthenticationClients(
                usersExternalAuthenticationClientId,
                name,
                isEnabled,
                allowGrantType_AuthorizationCode,
                allowGrantType_Password,
                allowGrantType_ClientCredentials,
                sharedSecret,
                clientId,
                clientSecret,
                options,
                enableCreateUser,
                enableDeleteUser,
                enableChangePassword,
                enableChangePasswordQuestionAndAnswer,
                enableFindUsersByEmail,
                enableFindUsersByName,
                enableGetAllUsers,
                enableGetPassword,
                enableGetUserNameByEmail,
                enableResetPassword,
                enableUnlockUser,
                enableUpdateUser,
                enableValidateUser,
                requireClientSecretForAuthCode,
                userId,
                enableGetUserById,
                enableGetUserByUsername
                );
        }

        /// <summary>
        /// Loads every external client, with no ordering or filter applied here.
        /// </summary>
        public List<UsersExternalAuthenticationClients> UsersExternalAuthenticationClients_Get() => GetDataTable(@"SELECT * FROM [dbo].[UsersExternalAuthenticationClients];",
                false,
                    null)
                .AsEnumerable()
                .Select(dataRow => UsersExternalAuthenticationClients_GetFromDataRow(dataRow))
                .ToList();

        /// <summary>
        /// Looks up a client by its internal key, not by the public UEA_ClientId string that
        /// ApiAuthCode_Get matches on.
        /// </summary>
        public UsersExternalAuthenticationClients UsersExternalAuthenticationClients_GetByUsersExternalAuthenticationClientId(int UsersExternalAuthenticationClientId) => GetDataTable(@"SELECT * FROM [dbo].[UsersExternalAuthenticationClients] WHERE [dbo].[UsersExternalAuthenticationClients].[UEA_UsersExternalAuthenticationClientId] = @UEA_UsersExternalAuthenticationClientId;",
                false,
                new SqlParameter("@UEA_UsersExternalAuthenticationClientId", UsersExternalAuthenticationClientId))
            .AsEnumerable()
            .Select(dataRow => UsersExternalAuthenticationClients_GetFromDataRow(dataRow))
            .FirstOrDefault();

        #endregion

        #region UsersExternalAuthenticationClients_Save

        /// <summary>
        /// Saves every client setting in one call. A null id is sent as NULL, and on a Result_Ok
        /// return the stored id is copied back.
        /// </summary>
        public bool UsersExternalAuthenticationClients_Save(UsersExternalAuthenticationClients objUsersExternalAuthenticationClients, SqlTransactionContainer transaction = null)
        {
            SqlParameter prmUsersExternalAuthenticationClientId = new SqlParameter
            {
                ParameterName = "@UEA_UsersExternalAuthenticationClientId",
                Direction = ParameterDirection.InputOutput,
                SqlDbType = SqlDbType.Int,
                Value = objUsersExternalAuthenticationClients.UsersExternalAuthenticationClientId != null ? objUsersExternalAuthenticationClients.UsersExternalAuthenticationClientId : (object)DBNull.Value
            };

            // Text settings and the linked user id become NULL only when null; every flag is sent
            // as its bool value.
            SpReturn rntValue = ExecuteStoredProcedure(spUsersExternalAuthenticationClients_Save, transaction,
                prmUsersExternalAuthenticationClientId,
                new SqlParameter("@UEA_Name", objUsersExternalAuthenticationClients.Name),
                new SqlParameter("@UEA_IsEnabled", objUsersExternalAuthenticationClients.IsEnabled),
                new SqlParameter("@UEA_AllowGrantType_AuthorizationCode", objUsersExternalAuthenticationClients.AllowGrantType_AuthorizationCode),
                new SqlParameter("@UEA_AllowGrantType_Password", objUsersExternalAuthenticationClients.AllowGrantType_Password),
                new SqlParameter("@UEA_AllowGrantType_ClientCredentials", objUsersExternalAuthenticationClients.AllowGrantType_ClientCredentials),
                new SqlParameter("@UEA_SharedSecret", objUsersExternalAuthenticationClients.SharedSecret != null ? objUsersExternalAuthenticationClients.SharedSecret : (object)DBNull.Value),
                new SqlParameter("@UEA_ClientId", objUsersExternalAuthenticationClients.ClientId != null ? objUsersExternalAuthenticationClients.ClientId : (object)DBNull.Value),
                new SqlParameter("@UEA_ClientSecret", objUsersExternalAuthenticationClients.ClientSecret != null ? objUsersExternalAuthenticationClients.ClientSecret : (object)DBNull.Value),
                new SqlParameter("@UEA_Options", objUsersExternalAuthenticationClients.Options != null ? objUsersExternalAuthenticationClients.Options : (object)DBNull.Value),
                new SqlParameter("@UEA_EnableCreateUser", objUsersExternalAuthenticationClients.EnableCreateUser),
                new SqlParameter("@UEA_EnableDeleteUser", objUsersExternalAuthenticationClients.EnableDeleteUser),
                new SqlParameter("@UEA_EnableChangePassword", objUsersExternalAuthenticationClients.EnableChangePassword),
                new SqlParameter("@UEA_EnableChangePasswordQuestionAndAnswer", objUsersExternalAuthenticationClients.EnableChangePasswordQuestionAndAnswer),
                new SqlParameter("@UEA_EnableFindUsersByEmail", objUsersExternalAuthenticationClients.EnableFindUsersByEmail),
                new SqlParameter("@UEA_EnableFindUsersByName", objUsersExternalAuthenticationClients.EnableFindUsersByName),
                new SqlParameter("@UEA_EnableGetAllUsers", objUsersExternalAuthenticationClients.EnableGetAllUsers),
                new SqlParameter("@UEA_EnableGetPassword", objUsersExternalAuthenticationClients.EnableGetPassword),
                new SqlParameter("@UEA_EnableGetUserNameByEmail", objUsersExternalAuthenticationClients.EnableGetUserNameByEmail),
                new SqlParameter("@UEA_EnableResetPassword", objUsersExternalAuthenticationClients.EnableResetPassword),
                new SqlParameter("@UEA_EnableUnlockUser", objUsersExternalAuthenticationClients.EnableUnlockUser),
                new SqlParameter("@UEA_EnableUpdateUser", objUsersExternalAuthenticationClients.EnableUpdateUser),
                new SqlParameter("@UEA_EnableValidateUser", objUsersExternalAuthenticationClients.EnableValidateUser),
                new SqlParameter("@UEA_RequireClientSecretForAuthCode", objUsersExternalAuthenticationClients.RequireClientSecretForAuthCode),
                new SqlParameter("@USR_UserId", objUsersExternalAuthenticationClients.UserId != null ? objUsersExternalAuthenticationClients.UserId : (object)DBNull.Value),
                new SqlParameter("@UEA_EnableGetUserById", objUsersExternalAuthenticationClients.EnableGetUserById),
                new SqlParameter("@UEA_EnableGetUserByUsername", objUsersExternalAuthenticationClients.EnableGetUserByUsername)
                );

            // Only exactly Result_Ok counts as saved and updates the object's id.
            if (rntValue.ReturnValue == Result_Ok)
            {
                objUsersExternalAuthenticationClients.UsersExternalAuthenticationClientId = Convert.ToInt32(prmUsersExternalAuthenticationClientId.Value);
                return true;
            }
            else
                return false;
        }

        #endregion

        #region UsersExternalAuthenticationClients_AllowedUrls_Get

        /// <summary>
        /// Maps one allowed-URL row: its own id, the owning client key and the URL text, which is
        /// read without a NULL check.
        /// </summary>
        private UsersExternalAuthenticationClients_AlowedUrls UsersExternalAuthenticationClients_AlowedUrls_GetFromDataRow(DataRow dataRow)
        {
            int? urlId = (int?)Convert.ToInt32(dataRow[Column_UCU_UrlId]);
            int usersExternalAuthenticationClientId = Convert.ToInt32(dataRow[Column_UEA_UsersExternalAuthenticationClientId]);
            string url = Convert.ToString(dataRow[Column_UCU_Url]);

            return new UsersExternalAuthenticationClients_AlowedUrls(
                urlId,
                usersExternalAuthenticationClientId,
                url
                );
        }

        /// <summary>
        /// Returns the allowed URLs of every client together; grouping them by client key is left
        /// to the caller.
        /// </summary>
        public List<UsersExternalAuthenticationClients_AlowedUrls> UsersExternalAuthenticationClients_AllowedUrls_Get() => GetDataTable(@"SELECT * FROM [dbo].[UsersExternalAuthenticationClients_AllowedUrls];",
                false,
                    null)
                .AsEnumerable()
                .Select(dataRow => UsersExternalAuthenticationClients_AlowedUrls_GetFromDataRow(dataRow))
                .ToList();
        
        #endregion
    }
}
