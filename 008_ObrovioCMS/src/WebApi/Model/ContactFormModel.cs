/*
 * Holds contact-form input: the sender's details, a subject and message, two mail names and a form
 * address.
 */
namespace Obrovio.CMS.WebApi.Model
{
	public class ContactFormModel
	{
		public string name { get; set; }

		public string company { get; set; }

		public string email { get; set; }

		public string phone { get; set; }

		public string subject { get; set; }

		public string message { get; set; }

		public string mail_name { get; set; }

		public string admin_mail_name { get; set; }

		public string form_address { get; set; }
	}
}
