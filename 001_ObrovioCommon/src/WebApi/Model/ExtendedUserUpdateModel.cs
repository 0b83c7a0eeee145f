/*
 * Extended user model with an extra mappings_roles_names array.
 */
namespace Obrovio.Common.WebApi.Model
{
    public class ExtendedUserUpdateModel : ExtendedUserModel
    {
        public string[] mappings_roles_names { get; set; }
        public ExtendedUserUpdateModel() { }
    }
}
