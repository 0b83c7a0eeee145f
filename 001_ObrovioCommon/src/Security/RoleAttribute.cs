/*
 * Role-side attribute value type that adds nothing to MembershipUserAttribute and can only be
 * built internally.
 */
namespace Obrovio.Common.Security
{
    public class RoleAttribute : MembershipUserAttribute
    {
        #region Constructor

        internal RoleAttribute(UserAttribute attribute, object value, bool isModified)
            : base(attribute, value, isModified) { }

        internal RoleAttribute(UserAttribute attribute, object value)
            : base(attribute, value) { }

        #endregion
    }
}
