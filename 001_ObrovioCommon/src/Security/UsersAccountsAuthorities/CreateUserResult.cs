/*
 * Result of AuthorityBase.CreateUser: the creation status and the new user's id, name and email,
 * with the id as a string.
 */
namespace Obrovio.Common.Security.UsersAccountsAuthorities
{
    public class CreateUserResult
    {
        public ObrovioMembershipCreateStatus Status { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
    }
}
