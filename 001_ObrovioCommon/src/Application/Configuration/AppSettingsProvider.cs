/*
 * Answers setting lookups by name or by position from a dictionary built once in the constructor.
 * The dictionary is read from ConfigurationManager.AppSettings or copied from supplied pairs, and
 * a null sequence gives an empty provider. The configuration file is not read again, so later
 * changes to it are not seen by an existing instance.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Obrovio.Common.Application.Configuration
{
    public class AppSettingsProvider : IAppSettingsProvider
    {
        #region Private Fields

        private Dictionary<string, string> appSettings;

        #endregion Private Fields

        #region Constructors

        public AppSettingsProvider()
        {
            appSettings = ConfigurationManager.AppSettings.AllKeys.Select(key => new KeyValuePair<string, string>(key, ConfigurationManager.AppSettings[key])).ToDictionary(key => key.Key, value => value.Value);
        }

        public AppSettingsProvider(IEnumerable<KeyValuePair<string, string>> appSettings)
        {
            if(appSettings != null)
                this.appSettings = appSettings.ToDictionary(key => key.Key, value => value.Value);
            else
                this.appSettings = new Dictionary<string, string>();
        }

        #endregion Constructors

        #region Public Properties

        public string this[string name]
        {
            get
            {
                string value = string.Empty;
                // TryGetValue sets value to null when the name is missing, so an unknown name
                // returns null, not the empty string assigned above; a null name throws
                // ArgumentNullException.
                appSettings.TryGetValue(name, out value);
                return value;
            }
        }

        public string this[int index]
        {
            get
            {
                // Positions follow the dictionary's key enumeration order, which is unspecified,
                // so an index need not match the order the settings were supplied in; an
                // out-of-range index returns the empty string.
                var keys = appSettings.Keys.ToArray();
                if(index >= 0
                    && index < keys.Length)
                    return (appSettings[keys[index]]);
                else
                    return string.Empty;
            }
        }

        public bool HasKey(string name)
        {
            return appSettings.ContainsKey(name);
        }

        public string[] AllKeys
        {
            get
            {
                return appSettings.Keys.ToArray();
            }
        }
        #endregion Public Properties
    }
}
