/*
 * Plain settable holder for account notification fields. ToString returns only UserName, so
 * Password is not part of its string form.
 */
namespace Obrovio.CMS.Security
{
    public class UserAccountNotification
    {
        public string Name { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string Email { get; set; }

        public string BackendUrl { get; set; }

        public override string ToString()
        {
            return UserName;
        }
    }
}
