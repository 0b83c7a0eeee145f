/*
 * A user model with snake_case properties, filled from a MembershipUser for web API output.
 */
using Obrovio.Common.Security;

namespace Obrovio.Common.WebApi.Model
{
    public class ExtendedUserModel : UserModel
    {
        public ExtendedUserModel()
        {
        }

        /// <summary>
        /// Copies identity, contact, approval, comment, role and attribute data; the password and
        /// security question fields from UserModel stay null.
        /// </summary>
        public ExtendedUserModel(MembershipUser mu)
        {
            user_id = mu.UserId;
            user_name = mu.UserName;
            mobile_phone = mu.MobilePhone;
            email = mu.Email;
            is_approved = mu.IsApproved;
            comment = mu.Comment;
            default_role_id = mu.DefaultRoleId;
            role_names = mu.RoleNames;
            attributes = mu.GetAttributesForSerialization();
        }

        public int user_id { get; set; }
        public bool is_approved { get; set; }
        public string comment { get; set; }
        public int? default_role_id { get; set; }
        public string[] role_names { get; set; }
        /// <summary>
        /// Filled from GetAttributesForSerialization on the membership user.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> attributes { get; set; }
    }
}
