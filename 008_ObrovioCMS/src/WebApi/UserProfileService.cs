/*
 * Updates a user's profile from a UserProfileModel. UpdateProfile resolves the user name, loads
 * the account and optionally changes the password. An account linked to an external authority then
 * has its names, contact data and custom attributes sent to that authority. Any other account is
 * edited locally, checked for mobile phone and email uniqueness, and committed. Each outcome is
 * returned as a UserProfileUpdateResult.
 */
using System.Collections.Generic;
using Obrovio.CMS.Enums;
using Obrovio.Common;
using Obrovio.Common.Security;
using Obrovio.Common.Security.Auditing;
using Obrovio.Common.Security.UsersAccountsAuthorities;
using Obrovio.Common.WebApi.Model;

namespace Obrovio.CMS.WebApi
{
	public class UserProfileService : IAuditable
	{
		/// <summary>
		/// A blank user_name falls back to the current user, so leaving it empty updates the
		/// caller's own profile.
		/// </summary>
		protected virtual string GetUserName(UserProfileModel model)
		{
			if (!string.IsNullOrWhiteSpace(model.user_name))
			{
				return model.user_name;
			}
			else
			{
				return ApplicationContext.Current.MembershipProvider.GetUser().UserName;
			}
		}

		public UserProfileUpdateResult UpdateProfile(UserProfileModel model, Dictionary<string,object> customAttributes = null)
		{
			var userName = GetUserName(model);

			var membershipProvider = ApplicationContext.Current.MembershipProvider;
			var user = membershipProvider.GetUser(userName, true);

			if(user != null)
			{
				// A non-empty old password or a non-blank new password counts as a change request.
				// A failed change stops the profile update before anything else is
				// saved.
				if (!string.IsNullOrEmpty(model.old_password) || !string.IsNullOrWhiteSpace(model.new_password))
				{
					// The password change takes effect before any later check, so a failure result
					// returned later does not mean the password is unchanged.
					var changePasswordResult = UsersAccountsAuthentication.Instance.ChangePassword(user.UserName, model.old_password, model.new_password);

					if(changePasswordResult != Common.Enums.PasswordChangeResult.OK)
					{
						return UserProfileUpdateResult.PasswordChangeFailed;
					}
				}

				// An authority id above zero sends the update to an external authority; a null or
				// zero id takes the local path.
				if (user.UserAccountAuthorityId > 0)
				{
					var auth = UsersAccountsAuthentication.Instance.GetAuthorityImplementation(user.UserAccountAuthorityId.Value);

					// Only this branch catches exceptions: any error here is logged with this
					// service as its source and reported as OtherError.
					try
					{
						if (auth.UsersAccountsAuthority.EnableUpdateUser)
						{
							var customDataToStore = new Dictionary<string, string>
							{
								{ "Firstname", model.first_name },
								{ "Surname", model.surname },
								{ "Przelewy24TermsAccepted", model.przelewy24_terms_accepted.ToString() },
							};

							// Custom attributes are written after the fixed keys, so one named
							// "Firstname" replaces the model's first name; null values are stored
							// as null.
							if(customAttributes != null)
							{
								foreach(var ca in customAttributes)
								{
									customDataToStore[ca.Key] = ca.Value?.ToString();
								}
							}

							var userInfo = new ExternalUserInfo
							{
								Email = model.email,
								MobilePhone = model.mobile_phone,
								Username = user.ExternalLogin,
								UserId = user.ExternalId,
								Attributes = customDataToStore
							};

							if (!auth.UpdateUserProfile(userInfo))
							{
								return UserProfileUpdateResult.UpdateFailedExternalAuthority;
							}
						}
						else
						{
							return UserProfileUpdateResult.ProfileUpdateDisabled;
						}
					}
					catch (System.Exception ex)
					{
						Singleton<Common.Security.Auditing.CommonAuditManager>.Instance.LogException(ex, this);
						return UserProfileUpdateResult.OtherError;
					}
				}
				else
				{
					var profile = new UserProfile(user);

					profile.FirstName = model.first_name;
					profile.Surname = model.surname;
					profile.Phone = model.mobile_phone;
					profile.Przelewy24TermsAccepted = model.przelewy24_terms_accepted;

					// Uniqueness is checked only when the number changes, and a match on the same
					// user name, in any letter case, does not count as a duplicate.
					if(model.mobile_phone != user.MobilePhone)
					{
						if(membershipProvider.RequiresUniqueMobilePhone)
						{
							var userWithMobileGiven = membershipProvider.GetUserNameByMobilePhone(model.mobile_phone);

							if (!string.IsNullOrWhiteSpace(userWithMobileGiven) && string.Compare(userWithMobileGiven, user.UserName, System.StringComparison.InvariantCultureIgnoreCase) != 0)
							{
								// Returning here or at the email check skips CommitChanges, so
								// none of the changes set on user above are committed.
								return UserProfileUpdateResult.DuplicatedMobilePhone;
							}
						}

						user.MobilePhone = model.mobile_phone;
					}

					if(model.email != user.Email)
					{
						if(membershipProvider.RequiresUniqueEmail)
						{
							var userWithEmailGiven = membershipProvider.GetUserNameByEmail(model.email);

							if(!string.IsNullOrWhiteSpace(userWithEmailGiven) && string.Compare(userWithEmailGiven, user.UserName, System.StringComparison.InvariantCultureIgnoreCase) != 0)
							{
								return UserProfileUpdateResult.DuplicatedEmail;
							}
						}

						user.Email = model.email;
					}

					if (customAttributes != null)
					{
						foreach (var customAttribute in customAttributes)
						{
							// Unlike the external path, values are assigned as objects, without
							// conversion to strings.
							user[customAttribute.Key] = customAttribute.Value;
						}
					}

					user.CommitChanges(true);
				}

				return UserProfileUpdateResult.OK;
			}

			return UserProfileUpdateResult.UserNotFound;
		}

		/// <summary>
		/// The audit source is the runtime type name, so a subclass reports its own name.
		/// </summary>
		public string AuditSourceName => GetType().Name;

		public string ItemID_Name => "User ID";

		public string ItemName_Description => "";
	}
}
