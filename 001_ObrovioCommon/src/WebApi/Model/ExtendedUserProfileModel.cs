/*
 * Adds the first name, surname and Przelewy24 terms flag to the extended user model.
 */
using Obrovio.Common.Security;

namespace Obrovio.Common.WebApi.Model
{
    public class ExtendedUserProfileModel : ExtendedUserModel
    {
        public ExtendedUserProfileModel()
        {
        }

        public ExtendedUserProfileModel(MembershipUser mu)
            : base(mu)
        {
            // Read from a UserProfile built on the same membership user after the base constructor
            // has copied the account fields.
            var profile = new UserProfile(mu);
            first_name = profile.FirstName;
            surname = profile.Surname;
            przelewy24_terms_accepted = profile.Przelewy24TermsAccepted;
        }

        public string first_name { get; set; }
        public string surname { get; set; }
        public bool przelewy24_terms_accepted { get; set; }
    }
}
