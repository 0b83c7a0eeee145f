/*
 * Pairs a username with the array of scopes it holds.
 */
namespace Obrovio.CMS.WebApi.Model
{
    public class UserAccountsListModel
    {
        public string username { get; set; }
        public string[] scopes { get; set; }
    }
}
