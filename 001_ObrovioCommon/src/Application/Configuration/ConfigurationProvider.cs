/*
 * Bundles an app-settings provider and a connection-strings provider. Both are read from the
 * application's configuration file, or both are built from supplied key/value sequences, where
 * null gives an empty provider.
 */
using System.Collections.Generic;

namespace Obrovio.Common.Application.Configuration
{
    public class ConfigurationProvider : IConfigurationProvider
    {
        #region Constructors

        public ConfigurationProvider()
        {
            AppSettings = new AppSettingsProvider();
            ConnectionStrings = new ConnectionStringsProvider();
        }

        public ConfigurationProvider(IEnumerable<KeyValuePair<string, string>> appSettings, IEnumerable<KeyValuePair<string, string>> connectionStrings)
        {
            AppSettings = new AppSettingsProvider(appSettings);
            ConnectionStrings = new ConnectionStringsProvider(connectionStrings);
        }

        #endregion Constructors

        #region Public Properties

        public IAppSettingsProvider AppSettings
        {
            get;
            // The protected setters let a subclass replace either provider after this constructor
            // has assigned it.
            protected set;
        }

        public IConnectionStringsProvider ConnectionStrings
        {
            get;
            protected set;
        }
        #endregion Public Properties
    }
}
