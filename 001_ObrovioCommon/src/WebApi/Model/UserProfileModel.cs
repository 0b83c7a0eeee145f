/*
 * User model plus first name, surname and Przelewy24 terms flag.
 */
namespace Obrovio.Common.WebApi.Model
{
    public class UserProfileModel : UserModel
    {
        public string first_name { get; set; }
        public string surname { get; set; }
        public bool przelewy24_terms_accepted { get; set; }
    }
}
