/*
 * Runs parameterized SQL against the Users and UserRoles tables through the ExecuteCommand and
 * GetDataTable helpers of its UniformDatabaseAccess base.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Data;
using Obrovio.Common.DAL;

namespace Obrovio.Common.Security
{
    public class UsersDAL : UniformDatabaseAccess<UsersDAL>
    {
        /// <summary>
        /// Aktualizuje pytanie i odpowiedŸ
        /// </summary>
        /// <param name="UserId"></param>
        /// <param name="Question"></param>
        /// <param name="Answer"></param>
        public void UpdateUserQuestionAnswer(int UserId, String Question, String Answer)
        {
            // Values go in as SqlParameters, not by string concatenation. The affected-row count
            // is discarded, so a UserId with no row changes nothing and raises no error.
            ExecuteCommand("UPDATE dbo.Users SET USR_PasswordQuestion = @Question, USR_PasswordAnswer = @Answer WHERE USR_UserId = @UserId",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@Question", Question),
                new SqlParameter("@Answer", Answer),
                new SqlParameter("@UserId", UserId)
            );
        }

        /// <summary>
        /// Aktualizuje komentarz
        /// </summary>
        /// <param name="UserId"></param>
        /// <param name="Comment"></param>
        public void UpdateUserComment(int UserId, String Comment)
        {
            // Follows the same pattern for the comment column; an unknown UserId is likewise
            // silent.
            ExecuteCommand("UPDATE dbo.Users SET USR_Comment = @Comment WHERE USR_UserId = @UserId",
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@Comment", Comment),
                new SqlParameter("@UserId", UserId)
            );
        }

        /// <summary>
        /// Zwraca wszystkie role user w aplikacji.
        /// </summary>
        /// <returns></returns>
        public DataTable GetRoles()
        {
            // Returns only the id and name columns, for roles not flagged removed and whose
            // application id is 1.
            return GetDataTable("SELECT URO_UserRoleId, URO_Name FROM dbo.UserRoles WHERE URO_IsRemoved = 0 AND APP_ApplicationId = 1");
        }

    }

}
