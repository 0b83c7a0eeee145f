/*
 * Exposes a user's profile fields as typed properties. Each property reads and writes one named
 * attribute through the indexer of the wrapped IProfileAttribute and passes the
 * resolveGroupAttributes flag chosen at construction. Save passes true to the wrapped object's
 * CommitChanges. UserId comes from the wrapped object, and GetMembershipUser uses it to fetch the
 * user from the application's membership provider.
 */
using System;
using Obrovio.Common.Security;

namespace Obrovio.Common.Security
{
	public class UserProfile
	{
		/// <summary>
		/// These strings are the keys passed to the indexer by the matching properties below.
		/// </summary>
		public const string C_FirstName = "Firstname";
		public const string C_Surname = "Surname";
		public const string C_Name = "Name";
		public const string C_Nationality = "Nationality";
        public const string C_Country = "Country";
        public const string C_Address = "Address";
        public const string C_Address2 = "Address2";
        public const string C_Address3 = "Address3";
        public const string C_PostCode = "PostCode";
        public const string C_City = "City";
        public const string C_ShippingAddress = "ShippingAddress";
        public const string C_ShippingAddress2 = "ShippingAddress2";
        public const string C_ShippingAddress3 = "ShippingAddress3";
        public const string C_ShippingPostCode = "ShippingPostCode";
        public const string C_ShippingCity = "ShippingCity";
        public const string C_EntityId = "EntityId";
        public const string C_Phone = "Phone";
        public const string C_Przelewy24TermsAccepted = "Przelewy24TermsAccepted";

		protected IProfileAttribute mu;
        protected bool resolveGroupAttributes;
        /// <summary>
        /// The one-argument form passes true for resolveGroupAttributes on every access.
        /// </summary>
        public UserProfile(IProfileAttribute mu)
		{
			this.mu = mu;
            resolveGroupAttributes = true;
		}
        public UserProfile(IProfileAttribute mu, bool resolveGroupAttributes)
        {
			this.mu = mu;
			this.resolveGroupAttributes = resolveGroupAttributes;
        }

		/// <summary>
		/// The string getters use as string, so a missing value or a value of another type reads as
		/// null.
		/// </summary>
		public string FirstName { get { return mu[C_FirstName, resolveGroupAttributes] as string; } set { mu[C_FirstName, resolveGroupAttributes] = value; } }
		public string Surname { get { return mu[C_Surname, resolveGroupAttributes] as string; } set { mu[C_Surname, resolveGroupAttributes] = value; } }	
		public string Name { get { return mu[C_Name, resolveGroupAttributes] as string; } set { mu[C_Name, resolveGroupAttributes] = value; } }
		public string Nationality { get { return mu[C_Nationality, resolveGroupAttributes] as string; } set { mu[C_Nationality, resolveGroupAttributes] = value; } }
        public string Country { get { return mu[C_Country, resolveGroupAttributes] as string; } set { mu[C_Country, resolveGroupAttributes] = value; } }
        public string Address { get { return mu[C_Address, resolveGroupAttributes] as string; } set { mu[C_Address, resolveGroupAttributes] = value; } }
        public string Address2 { get { return mu[C_Address2, resolveGroupAttributes] as string; } set { mu[C_Address2, resolveGroupAttributes] = value; } }
        public string Address3 { get { return mu[C_Address3, resolveGroupAttributes] as string; } set { mu[C_Address3, resolveGroupAttributes] = value; } }
        public string PostCode { get { return mu[C_PostCode, resolveGroupAttributes] as string; } set { mu[C_PostCode, resolveGroupAttributes] = value; } }
        public string City { get { return mu[C_City, resolveGroupAttributes] as string; } set { mu[C_City, resolveGroupAttributes] = value; } }
        public string ShippingAddress { get { return mu[C_ShippingAddress, resolveGroupAttributes] as string; } set { mu[C_ShippingAddress, resolveGroupAttributes] = value; } }
        public string ShippingAddress2 { get { return mu[C_ShippingAddress2, resolveGroupAttributes] as string; } set { mu[C_ShippingAddress2, resolveGroupAttributes] = value; } }
        public string ShippingAddress3 { get { return mu[C_ShippingAddress3, resolveGroupAttributes] as string; } set { mu[C_ShippingAddress3, resolveGroupAttributes] = value; } }
        public string ShippingPostCode { get { return mu[C_ShippingPostCode, resolveGroupAttributes] as string; } set { mu[C_ShippingPostCode, resolveGroupAttributes] = value; } }
        public string ShippingCity { get { return mu[C_ShippingCity, resolveGroupAttributes] as string; } set { mu[C_ShippingCity, resolveGroupAttributes] = value; } }
        /// <summary>
        /// Convert.ToByte turns a null value into 0 and throws OverflowException for numbers above
        /// 255 or below 0.
        /// </summary>
        public byte EntityId { get { return Convert.ToByte(mu[C_EntityId, resolveGroupAttributes]); } set { mu[C_EntityId, resolveGroupAttributes] = value; } }
		public string Phone { get { return mu[C_Phone, resolveGroupAttributes] as string; } set { mu[C_Phone, resolveGroupAttributes] = value; } }
		/// <summary>
		/// A missing value reads as false; a stored value that is not a bool makes the cast throw
		/// InvalidCastException.
		/// </summary>
		public bool Przelewy24TermsAccepted { get { return (bool)(mu[C_Przelewy24TermsAccepted, resolveGroupAttributes] ?? false); } set { mu[C_Przelewy24TermsAccepted, resolveGroupAttributes] = value; } }

        public void Save()
        {
            mu.CommitChanges(true);
        }
        public int UserId { get { return mu.UserId; } }
        /// <summary>
        /// Looks the user up again by UserId on each call rather than returning a cached instance.
        /// </summary>
        public MembershipUser GetMembershipUser()
        {
            return Obrovio.Common.ApplicationContext.Current.MembershipProvider.GetUser(UserId);
        }


	}
}
