/*
 * Keeps an in-memory copy of the user attribute definitions read from the database, indexed by id
 * and by name, and converts raw attribute values to the .NET type their SettingType calls for.
 * Get, Exist and Create first call Update, which reloads both dictionaries under lockObj once the
 * four-minute cache has lapsed, building each attribute through the membership provider's
 * CreateUserAttribute. Create forces reloads around the insert so the new row is seen at once. The
 * static UserAttributeToProperType methods return bool, DateTime, double or int and wrap
 * conversion failures with the attribute, user and role ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Obrovio.Common.DAL;
using Obrovio.Common.Settings;

namespace Obrovio.Common.Security
{
	/// <summary>
	/// Container for all user attributes.
	/// </summary>
	public class UserAttributes
	{
		private Dictionary<int, UserAttribute> dictIdToAttribute;
		private Dictionary<string, UserAttribute> dictNameToAttribute;

		private MembershipProvider membershipProvider;
		private DateTime dateCacheExpires;

		/// <summary>
		/// Guards both dictionaries and the expiry date; each read and each reload takes it.
		/// </summary>
		private object lockObj;


        internal UserAttributes(MembershipProvider mprovider)
		{
			dictIdToAttribute = new Dictionary<int, UserAttribute>();
			dictNameToAttribute = new Dictionary<string, UserAttribute>();
			// A past date makes the first Update call load the attributes even without force.
			dateCacheExpires = DateTime.Now.AddYears(-1);
			lockObj = new object();
			this.membershipProvider = mprovider;
		}


		// --------------
		// Public Methods
		// --------------

		public UserAttribute[] Attributes
		{
			// Does not call Update, so it returns whatever was last loaded, and an empty array
			// before the first lookup.
			get { lock (lockObj) { return dictIdToAttribute.Values.ToArray(); } }
		}

		/// <summary>
		/// Return UserAttribute.
		/// </summary>
		/// <param name="attributeId"></param>
		/// <returns></returns>
		public UserAttribute Get(int attributeId)
		{
			// Refreshes the cache if it has lapsed, then looks up under the lock; an unknown id
			// gives null.
			Update();
			lock (lockObj) { UserAttribute ua; if (dictIdToAttribute.TryGetValue(attributeId, out ua)) return ua; }
			return null;
		}

		/// <summary>
		/// Return UserAttribute.
		/// </summary>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public UserAttribute Get(String attributeName)
		{
			Update();
			// Name keys use the dictionary's default comparer, so this lookup is case-sensitive.
			lock (lockObj) { UserAttribute ua; if (dictNameToAttribute.TryGetValue(attributeName, out ua)) return ua; }
			return null;
		}

		/// <summary> 
		/// Check if attribute is defined in database.
		/// </summary>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public bool Exist(String attributeName) { Update(); lock (lockObj) { return dictNameToAttribute.ContainsKey(attributeName); } }

		/// <summary>
		/// Create new UserAttribut in database. Return true, when operation was successfull.
		/// </summary>
		/// <param name="ua"></param>
		/// <returns></returns>
		public bool Create(UserAttribute ua)
		{
			// The forced reload lets the existence check see rows added since the last load; the
			// Exist call that follows finds the cache fresh and does not reload again.
			Update(true);

			if (Exist(ua.Name) == false)
			{
				// Only the name, the type as a byte and the role flag are written; the id and
				// hidden flag of the given attribute are not.
				UserAttributesDAL.Instance.Create(ua.Name, (byte)ua.Type,ua.IsRoleAttribute);
				// Reloads again so the result reflects the database; false here means no row with
				// that name appeared after the insert.
				Update(true);
				return Exist(ua.Name);
			}
			return false;
		}

		// ---------------
		// Private Methods
		// ---------------

		private void Update(bool force=false)
		{
			lock (lockObj)
			{
				if ((DateTime.Now < dateCacheExpires) && (!force)) return;

                // UAT_Type must hold a byte, since any other type or DBNull makes the nullable
                // Value throw; UAT_IsHidden is read only when the column exists and defaults to
                // false otherwise.
                var data = UserAttributesDAL.Instance.Attributes_Get().AsEnumerable()
                           .Select(row =>
                            membershipProvider.CreateUserAttribute(
                                Convert.ToInt32(row["UAT_UserAttributeId"]),
                                (Obrovio.Common.Settings.SettingType)(row["UAT_Type"] as byte?).Value,
                                row["UAT_Name"].ToString(),
                                Convert.ToBoolean(row["UAT_IsRoleAttribute"]),
                                row.Table.Columns.Contains("UAT_IsHidden") ? Convert.ToBoolean(row["UAT_IsHidden"]) : false
                            )).ToList();

				// ToDictionary throws on a duplicate id or name, which leaves the expiry
				// unchanged, so the next call tries the reload again.
				dictIdToAttribute = data.ToDictionary(ks => ks.Id);
				dictNameToAttribute = data.ToDictionary(ks => ks.Name);

				dateCacheExpires = DateTime.Now.AddMinutes(4);
			}
		}

        /// <summary>
        /// Konwersja wartości atrybutu do właściwego typu
        /// </summary>
        /// <param name="attributeId"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static object UserAttributeToProperType(int attributeId, object value, int userId, int roleId)
        {
            // Fetches the definition through the application's membership provider, which may
            // reload the attribute cache first; for an unknown id the value comes back
            // unconverted.
            UserAttribute ua = ApplicationContext.Current.MembershipProvider.UserAttributes.Get(attributeId);
            return UserAttributeToProperType(attributeId, value, userId, roleId, ua);
        }

        /// <summary>
        /// Konwersja wartości atrybutu do właściwego typu
        /// </summary>
        /// <param name="attributeId"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static object  UserAttributeToProperType(int attributeId, object value, int userId, int roleId, UserAttribute ua)
        {
            if (ua != null)
            {
                try
                {
                    switch (ua.Type)
                    {
                        case SettingType.Boolean:
                            bool boolValue;
                            // TryParse accepts "true" or "false" in any case; otherwise only "1"
                            // gives true, so "0", "yes" or "" all give false.
                            if (!Boolean.TryParse(value.ToString(), out boolValue))
                            {
                                if (value.ToString() == "1")
                                    boolValue = true;
                                else
                                    boolValue = false;
                            }
                            return boolValue;
                        case SettingType.DateTime:
                            if (value == null)
                                return null;

                            if (string.IsNullOrWhiteSpace(value.ToString()))
                                return null;
                            try
                            {
                                DateTime dateTimeValue;
                                // This exact invariant format matches
                                // MembershipUserAttribute.ToString; other strings fall back to
                                // Convert.ToDateTime, which uses the current culture.
                                if (DateTime.TryParseExact(value.ToString(), "yyyyMMdd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture,System.Globalization.DateTimeStyles.None, out dateTimeValue)) 
                                {
                                    return dateTimeValue;
                                }
                                else 
                                {
                                    return Convert.ToDateTime(value);
                                }
                            }
                            catch
                            {
                                // The outer catch wraps this exception again and appends its
                                // message after its own.
                                throw new Exception(String.Format("Error converting string to datetime: userid={0}, roleid={1}, value={2}, attributeId={3}", userId,roleId,value,attributeId));
                            }
                        case SettingType.Double:
                            if (value == null)
                                return null;
                            if (string.IsNullOrWhiteSpace(value.ToString()))
                                return null;
                            try
                            {
                                // Strings are parsed with the current culture's number format.
                                return Convert.ToDouble(value);
                            }
                            catch(Exception)
                            {
                                throw new Exception(String.Format("Error converting attribute to double: userid={0}, roleid={1}, value={2}, attributeId={3}", userId, roleId, value, attributeId));
                            }

                        case SettingType.Int:
                            if (value == null)
                                return null;
                            if (string.IsNullOrWhiteSpace(value.ToString()))
                                return null;
                            // A non-integer string or an out-of-range number throws here and is
                            // reported by the outer catch.
                            return Convert.ToInt32(value);

                        default:
                            // String and any other type pass through unchanged.
                            return value;
                    }

                }
                catch (Exception e)
                {
                    string message = "Invalid attribute value. AttributeId={0}, UserId={1}, RoleId={2}, Value='{3}'.\n";
                    string val = string.Empty;
                    if (value!=null)
                        val = value.ToString();
                    message = String.Format(message, attributeId, userId, roleId, val) + e.Message;
                    // The original exception is kept as the inner exception; for a null value the
                    // message shows an empty value.
                    throw new Exception(message, e);
                }
            }
            else
                return value;
        }

    }
}
