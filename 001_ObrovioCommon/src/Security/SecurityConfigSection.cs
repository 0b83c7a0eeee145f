/*
 * Exposes the security settings of a configuration section through ISecurityConfig. The first
 * constructor call builds one static ConfigurationProperty descriptor per setting, with its name,
 * type and declared default, and later instances reuse them. Each getter passes its descriptor to
 * the base indexer and casts the result to the declared type. Only ApplicationName is marked
 * required. The token, super password and OAuth members throw NotSupportedException.
 */
using System;
using System.Configuration;

namespace Obrovio.Common.Security
{
    class SecurityConfigSection
         : ConfigurationSection
         ,ISecurityConfig
    {
        #region Properties

        /// <summary>
        /// Becomes true once the descriptors below exist, so later constructions do not rebuild
        /// them.
        /// </summary>
        private static bool configSet = false;

        /// <summary>
        /// These descriptors are shared by every instance. A getter hands its descriptor to the
        /// base indexer and casts what comes back to the type declared for it in the constructor.
        /// </summary>
        private static ConfigurationProperty appName;
        private static ConfigurationProperty maxInvalidPasswordAttempts;
        private static ConfigurationProperty passwordAttemptWindow;
        private static ConfigurationProperty minRequiredLowerCaseCharacters;
        private static ConfigurationProperty minRequiredUpperCaseCharacters;
        private static ConfigurationProperty minRequiredNumericCharacters;
        private static ConfigurationProperty minRequiredNonAlphanumericCharacters;
        private static ConfigurationProperty minRequiredPasswordLength;
        private static ConfigurationProperty passwordStrengthRegularExpression;
        private static ConfigurationProperty enablePasswordReset;
        private static ConfigurationProperty enablePasswordRetrieval;
        private static ConfigurationProperty requiresQuestionAndAnswer;
        private static ConfigurationProperty requiresUniqueEmail;
        private static ConfigurationProperty requiresUniqueMobilePhone;
        private static ConfigurationProperty writeExceptionsToEventLog;

        #endregion

        public SecurityConfigSection()
        {
            lock (this)
            {
                // Only the first construction enters this branch, and the flag is set only after
                // all fifteen descriptors are assigned.
                if (!configSet)
                {
                    // The only descriptor flagged IsRequired, with a declared default of
                    // "DefaultApplicationName". RoleProvider reads this value through
                    // ISecurityConfig to look up its application id.
                    appName = new ConfigurationProperty(
                        "ApplicationName", typeof(string), "DefaultApplicationName",
                        ConfigurationPropertyOptions.IsRequired);
                    // Declared defaults are 5 for the attempt limit and 3 for the attempt window.
                    maxInvalidPasswordAttempts = new ConfigurationProperty(
                        "MaxInvalidPasswordAttempts", typeof(int), 5,
                        ConfigurationPropertyOptions.IsKey);
                    passwordAttemptWindow = new ConfigurationProperty(
                        "PasswordAttemptWindow", typeof(int), 3,
                        ConfigurationPropertyOptions.IsKey);
                    // The lower-case, upper-case, numeric and non-alphanumeric minimums all
                    // declare 0 as their default.
                    minRequiredLowerCaseCharacters = new ConfigurationProperty(
                        "MinRequiredLowerCaseCharacters", typeof(int), 0,
                        ConfigurationPropertyOptions.IsKey);
                    minRequiredUpperCaseCharacters = new ConfigurationProperty(
                        "MinRequiredUpperCaseCharacters", typeof(int), 0,
                        ConfigurationPropertyOptions.IsKey);
                    minRequiredNumericCharacters = new ConfigurationProperty(
                        "MinRequiredNumericCharacters", typeof(int), 0,
                        ConfigurationPropertyOptions.IsKey);
                    minRequiredNonAlphanumericCharacters = new ConfigurationProperty(
                        "MinRequiredNonAlphanumericCharacters", typeof(int), 0,
                        ConfigurationPropertyOptions.IsKey);
                    // The only password-length rule here, declared with a default of 7.
                    minRequiredPasswordLength = new ConfigurationProperty(
                        "MinRequiredPasswordLength", typeof(int), 7,
                        ConfigurationPropertyOptions.IsKey);
                    // Declares an empty string as the default pattern.
                    passwordStrengthRegularExpression = new ConfigurationProperty(
                        "PasswordStrengthRegularExpression", typeof(string), string.Empty,
                        ConfigurationPropertyOptions.IsKey);
                    // Reset, retrieval, question-and-answer and event-log writing declare true as
                    // their default. Unique email and unique mobile phone declare false.
                    enablePasswordReset = new ConfigurationProperty(
                        "EnablePasswordReset", typeof(bool), true,
                        ConfigurationPropertyOptions.IsKey);
                    enablePasswordRetrieval = new ConfigurationProperty(
                        "EnablePasswordRetrieval", typeof(bool), true,
                        ConfigurationPropertyOptions.IsKey);
                    requiresQuestionAndAnswer = new ConfigurationProperty(
                        "RequiresQuestionAndAnswer", typeof(bool), true,
                        ConfigurationPropertyOptions.IsKey);
                    requiresUniqueEmail = new ConfigurationProperty(
                        "RequiresUniqueEmail", typeof(bool), false,
                        ConfigurationPropertyOptions.IsKey);
                    requiresUniqueMobilePhone = new ConfigurationProperty(
                        "RequiresUniqueMobilePhone", typeof(bool), false,
                        ConfigurationPropertyOptions.IsKey);
                    writeExceptionsToEventLog = new ConfigurationProperty(
                        "WriteExceptionsToEventLog", typeof(bool), true,
                        ConfigurationPropertyOptions.IsKey);

                    configSet = true;
                }
            }
        }

        /// <summary>
        /// The attribute name matches the descriptor name, so both refer to the same configuration
        /// key.
        /// </summary>
        [ConfigurationProperty("ApplicationName")]
        public string ApplicationName
        {
            get { return (string)this[appName]; }
        }
        [ConfigurationProperty("MaxInvalidPasswordAttempts")]
        public int MaxInvalidPasswordAttempts
        {
            // The cast to int throws InvalidCastException if the indexer returns anything other
            // than a boxed int, null included.
            get { return (int)this[maxInvalidPasswordAttempts]; }
        }
        [ConfigurationProperty("PasswordAttemptWindow")]
        public int PasswordAttemptWindow
        {
            get { return (int)this[passwordAttemptWindow]; }
        }
        [ConfigurationProperty("MinRequiredLowerCaseCharacters")]
        public int MinRequiredLowerCaseCharacters
        {
            get { return (int)this[minRequiredLowerCaseCharacters]; }
        }
        [ConfigurationProperty("MinRequiredUpperCaseCharacters")]
        public int MinRequiredUpperCaseCharacters
        {
            get { return (int)this[minRequiredUpperCaseCharacters]; }
        }
        [ConfigurationProperty("MinRequiredNumericCharacters")]
        public int MinRequiredNumericCharacters
        {
            get { return (int)this[minRequiredNumericCharacters]; }
        }
        [ConfigurationProperty("MinRequiredNonAlphanumericCharacters")]
        public int MinRequiredNonAlphanumericCharacters
        {
            get { return (int)this[minRequiredNonAlphanumericCharacters]; }
        }
        [ConfigurationProperty("MinRequiredPasswordLength")]
        public int MinRequiredPasswordLength
        {
            get { return (int)this[minRequiredPasswordLength]; }
        }
        [ConfigurationProperty("PasswordStrengthRegularExpression")]
        public string PasswordStrengthRegularExpression
        {
            // A string cast, so a null value comes back as null rather than throwing.
            get { return (string)this[passwordStrengthRegularExpression]; }
        }
        [ConfigurationProperty("EnablePasswordReset")]
        public bool EnablePasswordReset
        {
            // As with the int getters, this unboxing cast throws if the indexer returns null or a
            // value that is not a bool.
            get { return (bool)this[enablePasswordReset]; }
        }
        [ConfigurationProperty("EnablePasswordRetrieval")]
        public bool EnablePasswordRetrieval
        {
            get { return (bool)this[enablePasswordRetrieval]; }
        }
        [ConfigurationProperty("RequiresQuestionAndAnswer")]
        public bool RequiresQuestionAndAnswer
        {
            get { return (bool)this[requiresQuestionAndAnswer]; }
        }
        [ConfigurationProperty("RequiresUniqueEmail")]
        public bool RequiresUniqueEmail
        {
            get { return (bool)this[requiresUniqueEmail]; }
        }
        [ConfigurationProperty("RequiresUniqueMobilePhone")]
        public bool RequiresUniqueMobilePhone
        {
            get { return (bool)this[requiresUniqueMobilePhone]; }
        }
        [ConfigurationProperty("WriteExceptionsToEventLog")]
        public bool WriteExceptionsToEventLog
        {
            get { return (bool)this[writeExceptionsToEventLog]; }
        }

        /// <summary>
        /// Reading any of these five members throws, even a flag such as EnableSuperPassword or
        /// CheckOAuthTokensInDatabase.
        /// </summary>
        public int MaxTokenRequests => throw new NotSupportedException();

        public int TokenRequestsWindow => throw new NotSupportedException();

        public bool EnableSuperPassword => throw new NotSupportedException();

        public string SuperPassword => throw new NotSupportedException();

        public bool CheckOAuthTokensInDatabase => throw new NotSupportedException();
    }
}
