/*
 * Editable user profile: first name, surname, three address lines, city, postcode, phone and
 * email, with an optional UserId.
 */
namespace Evvitor.API.ViewModels
{
    public class MyProfileViewModel
    {
        public int? UserId { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string City { get; set; }
        public string PostCode { get; set; }
        public string Address { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
