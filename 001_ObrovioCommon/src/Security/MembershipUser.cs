/*
 * Wraps one membership user row, loaded through the data layer, as an in-memory object with
 * account state, role ids and typed profile attributes. The constructor copies the row's columns
 * into fields, parses the role and attribute XML columns, and starts the object unmodified.
 * Setters and the attribute indexer raise an isModified flag. CommitChanges then calls
 * UpdateChanges, which writes activity dates and counters and, for modified users, the changed
 * attributes, and then reloads those attributes from the store. Password, question and unlock
 * operations are passed by user name to the current membership provider, and attribute changes are
 * written to the audit manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using System.Globalization;
using System.Linq;

using System.Configuration.Provider;
using System.Security.Cryptography;
using Obrovio.Common.DAL;
using Obrovio.Common.Settings;
using Obrovio.Common.Security.Auditing;
using System.Security;
using FluentValidation.Results;
using Microsoft.Data.SqlClient;
using System.Transactions;
using System.Xml.Linq;
using System.Data.SqlTypes;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Security.Authentication;


namespace Obrovio.Common.Security
{
    /// <summary>
    /// Dates loaded from the row are kept in UTC and returned in local time by their properties.
    /// Lockout and online state can be overridden in memory, by UpdateStatus and UnlockUser,
    /// without reloading the row.
    /// </summary>
    [Serializable]
    public class MembershipUser : IAuditable, IProfileAttribute
    {

        #region private vars

        /// <summary>
        /// Title and message template for the audit entry the attribute indexer writes when a value
        /// changes. The placeholders are the attribute name, the old value and the new value.
        /// </summary>
        const string E_AttributeChange = "Attribute Change";
        const string E_AttributeChangeMessage = "The attribute '{0}' has changed from '{1}' to '{2}'."; 
        /// <summary>
        /// Application scope passed to the data layer when CommitChanges runs UpdateChanges.
        /// </summary>
        private int applicationId;

        private string _UserName;

        private object _ProviderUserKey;
        private string _Email;
        private string _PasswordQuestion;

        private string _Comment;
        private bool _IsApproved;
        private bool _IsLockedOut;

        private DateTime _LastLockoutDate;
        private DateTime _CreationDate;

        private DateTime _LastLoginDate;

        private DateTime _LastActivityDate;

        private DateTime _LastPasswordChangedDate;

        private string _ProviderName;

        private int userId;
        private Guid guid;

        /// <summary>
        /// Loaded as stored in the row. This type never derives or checks these values itself; it
        /// only exposes them.
        /// </summary>
        private string encryptedPassword;
        private string passwordSalt;
        private string questionAnswer;
        private int passwordChangedCount;
        private bool requirePasswordChange;
        private bool passwordNeverExpires;

        /// <summary>
        /// In-memory overrides set by UpdateStatus and UnlockUser. While null, IsLockedOut and
        /// LastLockoutDate fall back to the values loaded from the row, and IsOnline falls back to
        /// its activity rule.
        /// </summary>
        private bool? isLockedOut;
        private bool? isOnline;
        private DateTime? lastLockoutDate;

        private int failedPasswordAttemptCount;
        private int failedPasswordAnswerAttemptCount;
        private int failedTokenAttemptCount;
        private int tokenRequestsCount;
        private int loginCount;

        /// <summary>
        /// Read from the row and settable. UpdateChanges does not write it; only the provider's
        /// UpdateUser call in CommitChanges can receive it.
        /// </summary>
        private int rowVersion;
        private string mobilePhone;

        private string externalId;
        private string externalLogin;
        private string externalEmail;

        private int? userAccountAuthorityId;
        private string userAccountAuthorityName;

        /// <summary>
        /// Role ids parsed from the row's Roles XML. The array is empty, never null, when the
        /// column is empty.
        /// </summary>
        private int[] roleIDs;

        private int? defaultRoleId;

        /// <summary>
        /// Profile attributes of this user, keyed by attribute name. The constructor excludes role
        /// attributes; the indexer, GetAttributesForSerialization and UpdateChanges all read and
        /// replace this dictionary.
        /// </summary>
        private Dictionary<string, MembershipUserAttribute> dictAttributes;

        private DateTime? dateModified;

        /// <summary>
        /// Raised by setters and by attribute changes. CommitChanges only runs UpdateChanges when
        /// it is set, and UpdateChanges clears it only after the attributes have been written and
        /// reloaded.
        /// </summary>
        private bool isModified;

        /// <summary>
        /// Holds the password given for account creation as a SecureString. It stays null until
        /// PasswordForCreate is first assigned.
        /// </summary>
        private System.Security.SecureString passwordForCreate;

        /// <summary>
        /// Sentinel for date columns that are null in the row. UpdateChanges reads LastLoginDate
        /// equal to this value as 'no login recorded' and leaves that user's login date out of the
        /// write.
        /// </summary>
        private static DateTime DATE_NULL = new DateTime(1900, 1, 1);

        // how much time to wait on activity (just to tone down on updates if there's a lot of user activity)
        private static TimeSpan USER_ACTIVITY_TIMEOUT = new TimeSpan(0, 1, 0);

        #endregion

        #region Contructors

        /// <summary>
        /// Convenience overload that resolves attribute definitions and converts their values
        /// through the current application context's membership provider.
        /// </summary>
        public MembershipUser(
            int applicationId,
            string providerName,
            DataRow row) : this(applicationId, providerName, row, ApplicationContext.Current.MembershipProvider.UserAttributes.Get, UserAttributes.UserAttributeToProperType) { }

        /// <summary>
        /// Every column named below must exist in the row, or the indexer throws. The resolver
        /// delegates let callers supply attribute definitions and the typed conversion of their
        /// values. They receive the attribute id, the raw string value, the user id and 0.
        /// </summary>
        public MembershipUser(
            int applicationId,
            string providerName,
            DataRow row,
            Func<int, UserAttribute> getUserAttribute,
            Func<int, object, int, int, object> userAttributeToProperType
            )
        {
            // Initially get all properties 
            _ProviderName = providerName;
            // Direct casts mean these columns must be non-null and of the exact type. The 'as'
            // reads that follow turn DBNull into null instead of throwing.
            _UserName = (string)row["USR_Login"];
            _ProviderUserKey = (int)row["USR_UserId"];
            _Email = row["USR_Email"] as string;
            _PasswordQuestion = row["USR_PasswordQuestion"] as string;
            _Comment = row["USR_Comment"] as string;
            _IsApproved = (bool)row["USR_IsApproved"];
            _IsLockedOut = (bool)row["USR_IsLockedOut"];
            // Stored in UTC internally; the public properties call ToLocalTime. Null login and
            // password-change dates become DATE_NULL before they are converted.
            _CreationDate = ((DateTime)row["USR_CreationDate"]).ToUniversalTime();
            _LastLoginDate = ((row["USR_LastLoginDate"] as DateTime?) ?? DATE_NULL).ToUniversalTime();
            _LastActivityDate = ((DateTime)row["USR_LastActivityDate"]).ToUniversalTime();
            _LastPasswordChangedDate = ((row["USR_LastPasswordChangedDate"] as DateTime?) ?? DATE_NULL).ToUniversalTime();
            // Unlike the other dates, this one is kept without UTC conversion, and LastLockoutDate
            // returns it unchanged.
            _LastLockoutDate = ((row["USR_LastLockedOutDate"] as DateTime?) ?? DATE_NULL);

            this.applicationId = applicationId;
            userId = (int)row["USR_UserId"];
            guid = (Guid)row["USR_Guid"];
            encryptedPassword = row["USR_Password"] as string;
            passwordSalt = row["USR_PasswordSalt"] as string;

            // if we don't have a password salt, fall back onto the user's name, since a password salt is required in our procedures
            if (string.IsNullOrEmpty(passwordSalt))
                passwordSalt = UserName;

            questionAnswer = row["USR_PasswordAnswer"] as string;
            passwordChangedCount = (int)row["USR_PasswordChangedCount"];
            // Utils.GetValueOrDefault supplies the given fallback for these columns, so a user row
            // without failure history loads with counters at 0 and no window starts.
            requirePasswordChange = Utils.GetValueOrDefault<bool>(row["USR_RequirePasswordChange"], false);
            passwordNeverExpires = Utils.GetValueOrDefault<bool>(row["USR_PasswordNeverExpires"], false);
            failedPasswordAttemptCount = Utils.GetValueOrDefault<int>(row["USR_FailedPasswordAttemptCount"], 0);
            failedPasswordAnswerAttemptCount = Utils.GetValueOrDefault<int>(row["USR_FailedPasswordAnswerAttemptCount"], 0);
            failedTokenAttemptCount = Utils.GetValueOrDefault<int>(row["USR_FailedTokenAttemptCount"], 0);
            tokenRequestsCount = Utils.GetValueOrDefault<int>(row["USR_TokenRequestsCount"], 0);
            loginCount = Utils.GetValueOrDefault<int>(row["USR_LoginCount"], 0);

            rowVersion = Utils.GetValueOrDefault<int>(row["USR_RowVersion"], 0);
            mobilePhone = row["USR_MobilePhone"] as string;
            
            externalId = row["USR_ExternalId"] as string;
            externalLogin = row["USR_ExternalLogin"] as string;
            externalEmail = row["USR_ExternalEmail"] as string;

            userAccountAuthorityId = Utils.GetValueOrDefault<int?>(row["UAA_UserAccountAuthorityId"], null);
            userAccountAuthorityName = row["UserAccountAuthorityName"] as string;

            FailedPasswordAttemptWindowStart = Utils.GetValueOrDefault<DateTime?>(row["USR_FailedPasswordAttemptWindowStart"], null);
            FailedPasswordAnswerAttemptWindowStart = Utils.GetValueOrDefault<DateTime?>(row["USR_FailedPasswordAnswerAttemptWindowStart"], null);
            FailedTokenAttemptWindowStart = Utils.GetValueOrDefault<DateTime?>(row["USR_FailedTokenAttemptWindowStart"], null);
            TokenRequestsWindowStart = Utils.GetValueOrDefault<DateTime?>(row["USR_TokenRequestsWindowStart"], null);
            defaultRoleId = Utils.GetValueOrDefault<int?>(row["USR_DefaultRoleId"], null);
            dateModified = Utils.GetValueOrDefault<DateTime?>(row["DateModified"], null);

            // get the user roles
            var roles = row["Roles"] as string;
            // Every Role element at any depth contributes its Id attribute. For example,
            // <Roles><Role Id="3"/><Role Id="7"/></Roles> yields [3, 7]. A missing or non-numeric
            // Id makes int.Parse or the attribute access throw.
            if (!string.IsNullOrEmpty(roles))
                roleIDs = XElement.Parse(roles)
                    .XPathSelectElements("//Role")
                    .Select(roleNode => int.Parse(roleNode.Attribute("Id").Value))
                    .ToArray();
            else
                roleIDs = new int[] { };

            // get the user attributes
            var attrXml = row["Attributes"] as string;
            if (!string.IsNullOrEmpty(attrXml))
            {
                // Each Attribute element is mapped to its definition through getUserAttribute and
                // to a typed value through userAttributeToProperType. Both look the Id up again
                // from the same element.
                var attributes = XElement.Parse(attrXml)
                    .XPathSelectElements("//Attribute")
                    .Select(attributeNode => new MembershipUserAttribute(
                        getUserAttribute(int.Parse(attributeNode.Attribute("Id").Value)),
                        userAttributeToProperType(int.Parse(attributeNode.Attribute("Id").Value), attributeNode.Attribute("Value").Value, UserId, 0)
                        ));

                // Groups by the resolved definition and keeps the first entry of each group. If
                // the XML lists the same attribute twice, the earlier value wins.
                attributes = attributes.GroupBy(x => x.Attribute).Select(x => x.First()).ToList();

                // Entries whose definition could not be resolved are dropped, and so are role
                // attributes. ToDictionary throws if two remaining definitions share a name.
                dictAttributes = attributes
                    .Where(p => p.Attribute != null && !p.Attribute.IsRoleAttribute)
                    .ToDictionary(ks => ks.Attribute.Name);

            }
            else
                dictAttributes = new Dictionary<string, MembershipUserAttribute>();

            // Cleared before CopyPhoneAttributeToUserProperty runs. If that call copies a phone
            // number, the MobilePhone setter marks the freshly loaded user as modified again.
            isModified = false;

            // Fills MobilePhone from the 'Phone' attribute when the row has no mobile phone.
            // Running it after dictAttributes is built lets the indexer see the attributes,
            // including the default role's value.
            CopyPhoneAttributeToUserProperty();
        }

        private static object UserAttributeToProperType(int attributeId, object value, int userId)
        {
            var attribute = ApplicationContext.Current.MembershipProvider.UserAttributes.Get(attributeId);
            if (attribute != null)
            {
                switch (attribute.Type)
                {
                    case SettingType.Boolean:
                        if (!Boolean.TryParse(value.ToString(), out bool active))
                        {
                            if (value.ToString() == "1")
                                active = true;
                            else
                                active = false;
                        }
                        return active;
                    case SettingType.DateTime:
                        if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                            return null;
                        try
                        {
                            DateTime dtTmp;
                            if (DateTime.TryParseExact(value.ToString(), "yyyyMMdd HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtTmp))
                            {
                                return dtTmp;
                            }
                            else
                            {
                                return Convert.ToDateTime(value);
                            }
                        }
                        catch
                        {
                            throw new Exception(string.Format("Error converting string to datetime: userid={0}, value={1}, attributeId={2}", userId, value, attributeId));
                        }
                    case SettingType.Double:
                        return Convert.ToDouble(value);
                    case SettingType.Int:
                        if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                            return null;
                        return Convert.ToInt32(value);
                }
            }
            return value;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets theApplicationId
        /// </summary>
        public int ApplicationId
        {
            get { return applicationId; }
        }

        
        #region Public methods
        /// <summary>
        /// Passes the user name, not this object, to the provider. The fields already loaded here,
        /// such as LastPasswordChangedDate, are not refreshed by this call.
        /// </summary>
        public virtual bool ChangePassword(string oldPassword, string newPassword)
        {
            return ApplicationContext.Current.MembershipProvider.ChangePassword(
                    this.UserName, oldPassword, newPassword
                );
        }

        public virtual bool ChangePasswordQuestionAndAnswer(string password, string newPasswordQuestion, string newPasswordAnswer)
        {
            return ApplicationContext.Current.MembershipProvider.ChangePasswordQuestionAndAnswer(
                UserName, password, newPasswordQuestion, newPasswordAnswer
                );
        }

        public virtual string GetPassword()
        {
            return this.encryptedPassword;
        }
        #endregion

        #region Public properties
        public virtual string Comment
        {
            get { return _Comment; }
            set { _Comment = value; }
        }

        /// <summary>
        /// Converts the UTC value kept internally to local time on every read.
        /// </summary>
        public virtual DateTime CreationDate
        {
            get { return _CreationDate.ToLocalTime(); }
        }

        public virtual string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        public virtual bool IsApproved
        {
            get { return _IsApproved; }
            set { _IsApproved = value; }
        }

        public virtual bool IsOnline
        {
            // With no override set, a user counts as online when the last activity was under 15
            // minutes ago. For example, activity 10 minutes ago gives true and 20 minutes ago
            // gives false.
            get { return isOnline.GetValueOrDefault(DateTime.Now.Subtract(this.LastActivityDate).TotalMinutes < 15); }
        }

        public virtual DateTime LastActivityDate
        {
            get { return _LastActivityDate.ToLocalTime(); }
            // Stored in UTC. The change only raises isModified once a login date other than
            // DATE_NULL is known, so activity alone on a never-logged-in user is not flagged.
            set
            {
                _LastActivityDate = value.ToUniversalTime();
                if (this.LastLoginDate != DATE_NULL)
                    isModified = true;
            }
        }

        public virtual DateTime LastLockoutDate
        {
            // An override set by UpdateStatus takes precedence over the loaded value.
            get { return lastLockoutDate.GetValueOrDefault(_LastLockoutDate); }
        }

        public virtual DateTime LastLoginDate
        {
            get { return _LastLoginDate.ToLocalTime(); }
            // The UTC login date is assigned before LastActivityDate, so the LastActivityDate
            // setter's DATE_NULL check already sees the new login date. Activity is set to the
            // same moment as the login.
            set { 
                _LastLoginDate = value.ToUniversalTime();
                LastActivityDate = value;
                isModified = true;
            }
        }

        public virtual DateTime LastPasswordChangedDate
        {
            get { return _LastPasswordChangedDate.ToLocalTime(); }
        }

        public virtual string PasswordQuestion
        {
            get { return _PasswordQuestion; }
        }

        public virtual string ProviderName
        {
            get { return _ProviderName; }
        }

        public virtual object ProviderUserKey
        {
            get { return _ProviderUserKey; }
        }

        public virtual string UserName
        {
            get { return _UserName; }
        }

        /// <summary>
        /// Two independent steps. A modified user is written through UpdateChanges, which also
        /// resets isModified after a successful attribute write. A full update is then passed to
        /// the provider's UpdateUser whether or not anything was modified.
        /// </summary>
        public void CommitChanges(bool fullUpdateAndReload)
        {
            if (isModified)
                UpdateChanges(applicationId, new MembershipUser[] { this });

            if (fullUpdateAndReload)
                ApplicationContext.Current.MembershipProvider.UpdateUser(this);
        }

        /// <summary>
        /// Only copies when MobilePhone is blank and the attribute resolves to a non-blank string.
        /// The lookup goes through the resolving indexer, so it may return the default role's Phone
        /// value.
        /// </summary>
        private void CopyPhoneAttributeToUserProperty()
        {
            if (string.IsNullOrWhiteSpace(this.MobilePhone))
            {
                var attr = this["Phone"] as string;
                if(!string.IsNullOrWhiteSpace(attr))
                {
                    this.MobilePhone = attr;
                }
            }
        }
        #endregion

        #endregion

        #region Internal getters/setters (audit)
        public int UserId
        {
            get { return userId; }
        }

        public Guid Guid
        {
            get { return guid; }
        }

        public virtual bool IsLockedOut
        {
            // True while an UpdateStatus lockout override is set, false after UnlockUser succeeds,
            // otherwise the loaded column.
            get { return isLockedOut.GetValueOrDefault(_IsLockedOut); }
        }

        public int FailedPasswordAttemptCount
        {
            get { return failedPasswordAttemptCount; }
            // These internal setters flag the user for UpdateChanges. UpdateStatus writes the
            // backing fields directly instead, so its counter updates do not raise isModified.
            internal set { failedPasswordAttemptCount = value; isModified = true; }
        }

        public int FailedPasswordAnswerAttemptCount
        {
            get { return failedPasswordAnswerAttemptCount; }
            internal set { failedPasswordAnswerAttemptCount = value; isModified = true; }
        }

        public int FailedTokenAttemptCount
        {
            get { return failedTokenAttemptCount; }
            internal set { failedTokenAttemptCount = value; isModified = true; }
        }

        public int TokenRequestsCount
        {
            get { return tokenRequestsCount; }
            internal set { tokenRequestsCount = value; isModified = true; }
        }

        public int LoginCount
        {
            get { return loginCount; }
            set { loginCount = value; isModified = true; }
        }

        public int PasswordChangedCount
        {
            get { return passwordChangedCount; }
        }

        /// <summary>
        /// Set from the row and by UpdateStatus. UpdateChanges does not send these window starts to
        /// the store.
        /// </summary>
        public DateTime? FailedPasswordAttemptWindowStart
        {
            get; private set;
        }

        public DateTime? FailedPasswordAnswerAttemptWindowStart
        {
            get; private set;
        }

        public DateTime? FailedTokenAttemptWindowStart { get; private set; }

        public DateTime? TokenRequestsWindowStart { get; private set; }

        internal string EncryptedPassword { get { return encryptedPassword; } }
        public string PasswordSalt { get { return passwordSalt; } }
        internal string QuestionAnswer { get { return questionAnswer; } }
        
        public string QuestionAnswerForCreate 
        {
            get; set;
        }
        
        /// <summary>
        /// The getter converts the SecureString back to a plain string with SecureStringEx, and
        /// returns null while nothing has been assigned.
        /// </summary>
        public string PasswordForCreate
        {
            get
            {
                if (passwordForCreate == null)
                {
                    return null;
                }

                return SecureStringEx.ConvertToUnsecureString(passwordForCreate);
            }
            set
            {
                if (passwordForCreate == null)
                {
                    passwordForCreate = new System.Security.SecureString();
                }

                // Clearing first makes a second assignment replace the earlier password rather
                // than append to it.
                passwordForCreate.Clear();
                foreach (var c in value)
                {
                    passwordForCreate.AppendChar(c);
                }
            }
        }
        #endregion

        #region Public getters/setters

        public int RowVersion
        {
            get { return rowVersion; }
            // Like the setters below, this one only flags the object. The value reaches the store
            // only through the provider's UpdateUser call in CommitChanges, because UpdateChanges
            // writes activity, counters and attributes only.
            set { rowVersion = value; isModified = true; }
        }

        public string MobilePhone
        {
            get { return mobilePhone; }
            set { mobilePhone = value; isModified = true; }
        }
        public string ExternalId
        {
            get { return externalId; }
            set { externalId = value; isModified = true; }
        }

        public string ExternalLogin
        {
            get { return externalLogin; }
            set { externalLogin = value; isModified = true; }
        }

        public string ExternalEmail
        {
            get { return externalEmail; }
            set { externalEmail = value; isModified = true; }
        }

        public int? UserAccountAuthorityId
        {
            get { return userAccountAuthorityId; }
            set { userAccountAuthorityId = value; isModified = true; }
        }

        public string UserAccountAuthorityName
        {
            get { return userAccountAuthorityName; }
        }

        public bool RequirePasswordChange
        {
            get { return requirePasswordChange; }
            set { requirePasswordChange = value; isModified = true; }
        }

        public bool PasswordNeverExpires
        {
            get { return passwordNeverExpires; }
            set { passwordNeverExpires = value; isModified = true; }
        }

        /// <summary>
        /// Returns the internal array itself, fixed at construction, so changes to its elements are
        /// visible to every caller.
        /// </summary>
        public int[] RoleIDs
        {
            get
            {
                return this.roleIDs;
            }
        }

        public string[] RoleNames
        {
            get
            {
                // Resolved through the role provider on every read. Nothing is cached here.
                return ApplicationContext.Current.RoleProvider.GetRoleNames(this.roleIDs);
            }
        }

        public int? DefaultRoleId
        {
            get
            {
                return this.defaultRoleId;
            }

            set
            {
                // Negative ids are normalised to null, so -1 clears the default role. 0 and
                // positive ids are kept.
                if (value.HasValue && value < 0)
                    this.defaultRoleId = null;
                else
                    this.defaultRoleId = value;
            }
        }
        public Role DefaultRole
        {
            get
            {
                // Looked up through the role provider on each access. The attribute indexer and
                // GetAttributesForSerialization both fall back to this role.
                if (this.DefaultRoleId != null)
                    return ApplicationContext.Current.RoleProvider.GetRole(DefaultRoleId.Value);
                return null;
            }
        }

        public DateTime? DateModified
        {
            get { return dateModified; }
        }
        #endregion

        #region Profile Attributes

        /// <summary>
        /// Shorthand for the two-argument indexer with default-role fallback enabled.
        /// </summary>
        public object this[string attributeName]
        {
            get
            {
                return this[attributeName, true];
            }
            set
            {
                this[attributeName, true] = value;
            }
        }

        public object this[string attributeName, bool resolveGroupAttributes]
        {
            get
            {
                MembershipUserAttribute membershipUserAttribute;
                // With resolveGroupAttributes set, a null value or one whose text is empty does
                // not count as a user value, and lookup falls through to the default role. Without
                // it, the user's stored value is returned as is, even null.
                if (dictAttributes.TryGetValue(attributeName, out membershipUserAttribute))
                {
                    if (resolveGroupAttributes)
                    {
                        if (membershipUserAttribute.Value != null && !string.IsNullOrEmpty(membershipUserAttribute.Value.ToString()))
                            return membershipUserAttribute.Value;
                    }
                    else
                        return membershipUserAttribute.Value;
                }

                // Example: the user stores Language="" and the default role has Language="en".
                // this["Language"] returns "en", while this["Language", false] returns "".
                if (resolveGroupAttributes)
                {
                    if (this.DefaultRole != null)
                    {
                        return this.DefaultRole[attributeName, true];
                    }
                }

                // Reached when the user has no usable value and either fallback is disabled or
                // there is no default role.
                return null;
            }
            set
            {
                object currentValue = null;

                MembershipUserAttribute membershipUserAttribute;
                var itemChanged = false;
                // Both index overloads share this setter; resolveGroupAttributes has no effect on
                // writes.
                if (!dictAttributes.TryGetValue(attributeName, out membershipUserAttribute))
                {
                    // attribute does not exist -> create it

                    // - don't create the attribute if it's being set with an empty value
                    if (value == null)
                        return;

                    var attribute = ApplicationContext.Current.MembershipProvider.UserAttributes.Get(attributeName);

                    // - don't create the attribute if it doesn't exist -> it's most probably a profile property
                    if (attribute == null)
                        return;

                    // The new entry is created with true as its third argument. It is added under
                    // the requested name, and the change is audited below.
                    dictAttributes.Add(attributeName, membershipUserAttribute = new MembershipUserAttribute(attribute, value, true));
                    isModified = true;
                    itemChanged = true;
                }
                else
                {
                    // attribute already exists -> update it

                    itemChanged = !membershipUserAttribute.Equals(value);

                    // The old value is captured for the audit message before any overwrite.
                    // Equality is decided by MembershipUserAttribute.Equals, and an unchanged
                    // value neither flags the user nor writes an audit entry.
                    currentValue = membershipUserAttribute.Value;
                    if (itemChanged)
                    {
                        // Null is stored as an empty string. The resolving getter treats that as
                        // 'no value' and falls back to the default role.
                        membershipUserAttribute.Value = value ?? string.Empty;
                        isModified = true;
                    }
                }

                if (itemChanged)
                {

                    // One audit entry per actual change. It records the acting current user's
                    // name, this user's id and name, and the old and new values, with nulls shown
                    // as empty text.
                    ApplicationContext.Current.AuditManager.LogEntry(ApplicationContext.Current.AuditManager.Create(
                        this,
                        ApplicationContext.Current.CurrentUser.UserName,
                        E_AttributeChange,
                        string.Format(E_AttributeChangeMessage, attributeName, currentValue ?? string.Empty, value ?? string.Empty),
                        AuditType.Success,
                        this.userId,
                        this.UserName
                    ));
                }
            }
        }
        #endregion

        #region Internal mmethods

        internal bool IsModified
        {
            get
            {
                return this.isModified;
            }
        }

        /// <summary>
        /// Applies the outcome of a failed validation reported by the data layer. The user names
        /// are compared case-insensitively.
        /// </summary>
        internal void UpdateStatus(MembershipDALBase.UpdateFailedValidateUserResult status)
        {
            // check if we're the ones we need to update; this might be somebody else's data
            // there's no real need to, but just to be sure
            if (String.Compare(this.UserName, status.UserName, true) == 0)
            {
                // first, maybe we're the ones that need to lock
                if (status.Result == MembershipDALBase.UpdateFailedValidateUserStatus.UpdatedFailedAnswerAndLocked
                    || status.Result == MembershipDALBase.UpdateFailedValidateUserStatus.UpdatedFailedPasswordAndLocked
                    || status.Result == MembershipDALBase.UpdateFailedValidateUserStatus.UpdateFailedTokenAndLocked
                    || status.Result == MembershipDALBase.UpdateFailedValidateUserStatus.UserLockedOut)
                {
                    this.isLockedOut = true;
                    // A lockout date of DateTime.MinValue from the data layer is treated as unset
                    // and replaced by the local current time.
                    this.lastLockoutDate = (status.LockOutDate == DateTime.MinValue ? DateTime.Now : status.LockOutDate);
                }

                // try see what we can update
                if (status.Result == MembershipDALBase.UpdateFailedValidateUserStatus.UpdatedFailedAnswer
                    || status.Result == MembershipDALBase.UpdateFailedValidateUserStatus.UpdatedFailedAnswerAndLocked)
                {
                    // Only the counter and window matching the failure kind are updated. The
                    // 'AndLocked' results both lock the user and update their counter.
                    this.failedPasswordAnswerAttemptCount = status.NumberOfAttempts;
                    this.FailedPasswordAnswerAttemptWindowStart = status.WindowStart;
                }

                if (status.Result == MembershipDALBase.UpdateFailedValidateUserStatus.UpdatedFailedPassword
                   || status.Result == MembershipDALBase.UpdateFailedValidateUserStatus.UpdatedFailedPasswordAndLocked)
                {
                    this.failedPasswordAttemptCount = status.NumberOfAttempts;
                    this.FailedPasswordAttemptWindowStart = status.WindowStart;
                }

                if (status.Result == MembershipDALBase.UpdateFailedValidateUserStatus.UpdateFailedToken
                    || status.Result == MembershipDALBase.UpdateFailedValidateUserStatus.UpdateFailedTokenAndLocked)
                {
                    this.failedTokenAttemptCount = status.NumberOfAttempts;
                    this.FailedTokenAttemptWindowStart = status.WindowStart;
                }
            }
        }

        /// <summary>
        /// Applies the data layer's count of token requests to this user, matched by user id rather
        /// than by name.
        /// </summary>
        internal void UpdateStatus(MembershipDALBase.CreateLoginTokenResult status)
        {
            // check if we're the ones we need to update; this might be somebody else's data
            // there's no real need to, but just to be sure
            if (this.UserId == status.UserId)
            {
                // Written to the fields directly, so isModified is not raised.
                this.tokenRequestsCount = status.NumberOfAttempts;
                this.TokenRequestsWindowStart = status.WindowStart;
            }
        }

        /// <summary>
        /// Writes users in two passes. First, activity dates and counters go to the store for every
        /// user with a recorded login or recent activity. Second, for each modified user, the
        /// changed attributes are written and then the full attribute set is reloaded.
        /// </summary>
        internal static void UpdateChanges(int applicationId, IEnumerable<MembershipUser> users)
        {
            // Users whose only change is activity older than USER_ACTIVITY_TIMEOUT (one minute)
            // and who have no login date are skipped. For example, activity 30 seconds ago is
            // written, while activity five minutes ago on a never-logged-in user is not.
            var dateActivityLimit = DateTime.Now.Subtract(USER_ACTIVITY_TIMEOUT);

            // if we allow xml update, then compose the packge and update
            if (MembershipProvider.ALLOW_XML_UPDATE)
            {
                // The count check applies to the unfiltered sequence. If every user is filtered
                // out, an empty Users element is still sent.
                if (users !=null && users.Count() > 0)
                {
                    // Dates are the local-time values from the properties formatted without an
                    // offset. LastLoginDate is omitted as an attribute when it equals DATE_NULL.
                    var xmlToUpdate = new XElement("Users",
                        users.Where(user => user.LastLoginDate != DATE_NULL
                                          || user.LastActivityDate > dateActivityLimit)
                         .Select(user =>
                             new XElement("User",
                                 new XAttribute("Id", (int)user.ProviderUserKey),
                                 new XAttribute("LastActivityDate", user.LastActivityDate.ToString("yyyy-MM-dd HH:mm:ss")),
                                 user.LastLoginDate != DATE_NULL ? new XAttribute("LastLoginDate", user.LastLoginDate.ToString("yyyy-MM-dd HH:mm:ss")) : null,
                                 new XAttribute("FailedPasswordAttemptCount", user.FailedPasswordAttemptCount.ToString()),
                                 new XAttribute("FailedPasswordAnswerAttemptCount", user.FailedPasswordAnswerAttemptCount.ToString()),
                                 new XAttribute("FailedTokenAttemptCount", user.FailedTokenAttemptCount.ToString()),
                                 new XAttribute("TokenRequestsCount", user.TokenRequestsCount.ToString()),
                                 new XAttribute("LoginCount", user.LoginCount.ToString())
                             )
                         )
                     );

                    // Sends the whole batch as SqlXml in a single data-layer call.
                    UniformDatabaseAccess<MembershipDALBase>.Instance.UpdateFromXml(applicationId,
                        new SqlXml(xmlToUpdate.CreateReader())
                        );
                }
            }

            // otherwise update the users one by one if there's anything to update
            else
            {
                // Fallback path with one data-layer call per qualifying user. A DATE_NULL login
                // date is passed as null.
                foreach (var user in users)
                {
                    if (user.LastLoginDate != DATE_NULL
                        || user.LastActivityDate > dateActivityLimit
                        )
                        UniformDatabaseAccess<MembershipDALBase>.Instance.UpdateFromXml(applicationId,
                            (int)user.ProviderUserKey,
                            user.LastActivityDate,
                            user.LastLoginDate != DATE_NULL ? user.LastLoginDate : (DateTime?)null,
                            user.FailedPasswordAttemptCount,
                            user.FailedPasswordAnswerAttemptCount,
                            user.FailedTokenAttemptCount,
                            user.TokenRequestsCount,
                            user.LoginCount
                        );
                }
            }

            // apply changes only for the users that are modified
            foreach (var user in users)
                if (user.isModified)
                {
                    // Failures are handled per user, so one user's attribute error does not stop
                    // the loop for the others.
                    try
                    {
                        if (MembershipProvider.ALLOW_XML_UPDATE)
                        {
                            // Only attributes whose own IsModified is set are sent. Each one
                            // carries its id, its ToString text and its type as a byte.
                            var xmlToUpdate = new XElement("Attributes",
                                user.dictAttributes.Values
                                    .Where(ua => ua.IsModified)
                                    .Select(ua =>
                                        new XElement("Attribute",
                                            new XAttribute("Id", ua.Attribute.Id),
                                            new XAttribute("Value", ua.ToString()),
                                            new XAttribute("DataType", (byte)ua.Attribute.Type)
                                        )
                                    )
                            );

                            // This call is made even when no attribute is individually modified,
                            // for example when only MobilePhone changed. In that case the
                            // Attributes element is empty.
                            UniformDatabaseAccess<UserAttributesDALBase>.Instance.Users_AddOrEdit(user.UserId,
                                new SqlXml(xmlToUpdate.CreateReader())
                            );
                        }
                        else
                        {
                            // Per-attribute fallback that passes the typed value instead of its
                            // text.
                            foreach (var attr in user.dictAttributes.Values)
                                if (attr.IsModified)
                                    UniformDatabaseAccess<UserAttributesDALBase>.Instance.Users_AddOrEdit(user.UserId,
                                        attr.Attribute.Id,
                                        attr.Value
                                    );
                        }

                        // reload the user attributes
                        var attributes = UniformDatabaseAccess<UserAttributesDALBase>.Instance.Users_Get(user.UserId)
                            .Rows
                            .Cast<DataRow>()
                            .Select(row => new MembershipUserAttribute(
                                ApplicationContext.Current.MembershipProvider.UserAttributes.Get((int)row["UAT_UserAttributeId"]),
                                row.IsNull("UAT_Value") ? null : UserAttributes.UserAttributeToProperType(
                                (int)row["UAT_UserAttributeId"], row["UAT_Value"], (int)row["USR_UserId"], 0)));

                        // The reloaded rows replace the whole dictionary, so per-attribute
                        // IsModified state starts over. Unlike the constructor, only rows whose
                        // definition cannot be found are dropped here.
                        user.dictAttributes = attributes
                            .Where(p => p.Attribute != null)
                            .ToDictionary(ks => ks.Attribute.Name);

                        // Cleared only after both the write and the reload succeed. If either
                        // throws, the flag stays set and a later commit tries again.
                        user.isModified = false;
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and not rethrown, so callers of CommitChanges
                        // get no error signal.
                        ApplicationContext.Current.AuditManager.LogException(ex, ApplicationContext.Current);
                    }
                }
        }
        #endregion


        /// <summary>
        /// Builds name-to-text pairs starting from the default role's visible, non-role attributes.
        /// The user's own non-hidden values are then laid over them.
        /// </summary>
        public Dictionary<string, string> GetAttributesForSerialization()
        {
            var dict = this.DefaultRole != null ?
                this.DefaultRole.RoleAttributes
                            .Where(a => !a.Attribute.IsRoleAttribute && !a.Attribute.IsHidden)
                            .ToDictionary(a => a.Attribute.Name, a => GetAttributeValueForSerialization(a))
                : new Dictionary<string, string>();

            // override the role attributes with the user attributes
            var keys = dictAttributes.Keys.ToArray();

            foreach (var k in keys)
            {
                // Iterates a snapshot of the keys, so the lookup always finds an entry. The null
                // check covers entries stored with a null value.
                dictAttributes.TryGetValue(k, out var v);

                if (v != null)
                {
                    if (v.Attribute.IsHidden)
                    {
                        continue;
                    }

                    var valStr = GetAttributeValueForSerialization(v);

                    dict.TryGetValue(k, out var roleVal);
                    // A user value replaces the role's value when the role has none or when the
                    // user value is non-empty. For example, role "en" with user "fr" gives "fr",
                    // role "en" with user "" keeps "en", and no role value with user "" gives "".
                    if (string.IsNullOrEmpty(roleVal) || !string.IsNullOrEmpty(valStr))
                    {
                        dict[k] = valStr;
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Null values stay null instead of becoming empty text.
        /// </summary>
        string GetAttributeValueForSerialization(MembershipUserAttribute userAttribute)
        {
            if (userAttribute.Value == null)
            {
                return null;
            }

            return userAttribute.Value.ToString();
        }

        /// <summary>
        /// Applies string values from a dictionary through the audited indexer setter. Each value
        /// is converted to its typed form first.
        /// </summary>
        public void SetAttributes(Dictionary<string, string> attributesToUpdate)
        {
            foreach (var keyValue in attributesToUpdate)
            {
                var attribute = ApplicationContext.Current.MembershipProvider.UserAttributes.Get(keyValue.Key);

                if (attribute == null)
                {
                    continue;
                }

                // - attributes can't be overridden
                if (attribute.IsRoleAttribute)
                {
                    continue;
                }

                // Converts the text with the same conversion UpdateChanges uses on reload, so
                // stored values compare against the same types.
                var value = UserAttributes.UserAttributeToProperType(attribute.Id, keyValue.Value, this.UserId, 0);
                this[keyValue.Key] = value;
            }
        }

        // - unlock user
        public bool UnlockUser()
        {
            // Nothing in this object changes when the provider reports failure.
            if (!ApplicationContext.Current.MembershipProvider.UnlockUser(UserName))
            {
                return false;
            }

            // - if it's not refreshed the user will stay locked
            this.isLockedOut = false;

            // The override was just set to false, so this returns true on any successful unlock.
            return !this.IsLockedOut;
        }

        #region Implementation of IAuditable
        /// <summary>
        /// Fixed labels used by the audit entries this class creates, such as the attribute-change
        /// entry written by the indexer.
        /// </summary>
        public string AuditSourceName
        {
            get { return "User"; }
        }

        public string ItemID_Name
        {
            get { return "User ID"; }
        }

        public string ItemName_Description
        {
            get { return "User Name"; }
        }

        
        #endregion
    }
}
