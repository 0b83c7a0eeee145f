/*
 * Holds a user id with an optional e-mail and phone, set either one property at a time or all at
 * once through the second constructor.
 */
namespace Evvitor.API.ViewModels
{
    public class UsersEmailAndPhoneViewModel
    {
        public int UserId { get; set; }
        public string? Email { get; set; }
        public string? Phone { get; set; }

        public UsersEmailAndPhoneViewModel() { }

        public UsersEmailAndPhoneViewModel(int _userId, string? _email, string? _phone)
        {
            UserId = _userId;
            Email = _email;
            Phone = _phone;
        }

    }
}
