/*
 * Basic user fields in snake_case, including old and new password and password question and
 * answer, used as a plain data carrier.
 */
namespace Obrovio.Common.WebApi.Model
{
    public class UserModel
    {
        public string user_name { get; set; }
        public string email { get; set; }
        public string mobile_phone { get; set; }
        public string old_password { get; set; }
        public string new_password { get; set; }
        public string password_question { get; set; }
        public string password_answer { get; set; }
    }
}
