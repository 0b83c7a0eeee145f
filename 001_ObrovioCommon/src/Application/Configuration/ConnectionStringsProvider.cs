/*
 * Holds connection strings in a name-to-string dictionary that is filled once from
 * ConfigurationManager.ConnectionStrings or copied from supplied pairs. Lookups by name or
 * position read that dictionary. DefaultConnectionString passes DefaultConnectionStringName to the
 * name indexer, so a missing default gives null just as a missing name does. The default name is
 * "DefaultConnectionString" until a non-empty name is set.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Obrovio.Common.Application.Configuration
{
    public class ConnectionStringsProvider : IConnectionStringsProvider
    {
        #region Constants

        private const string _DefaultConnectionStringName = "DefaultConnectionString";

        #endregion Constants

        #region Private Fields

        private string newDefaultConnectionStringName;
        private Dictionary<string, string> connectionStrings;

        #endregion Private Fields

        #region Constructors

        public ConnectionStringsProvider()
        {
            // When the configuration has no entries, an empty dictionary is created instead of
            // reading ConfigurationManager.ConnectionStrings.
            if(ConfigurationManager.ConnectionStrings.Count > 0)
                connectionStrings = ConfigurationManager.ConnectionStrings.OfType<ConnectionStringSettings>().ToDictionary(key => key.Name, value => value.ConnectionString);
            else
                connectionStrings = new Dictionary<string, string>();
        }

        public ConnectionStringsProvider(IEnumerable<KeyValuePair<string, string>> connectionStrings)
        {
            if(connectionStrings != null)
                this.connectionStrings = connectionStrings.ToDictionary(key => key.Key, value => value.Value);
            else
                this.connectionStrings = new Dictionary<string, string>();
        }
        #endregion Constructors

        #region Public Properties

        public string this[int index]
        {
            get
            {
                var keys = connectionStrings.Keys.ToArray();
                // The order of positions is the dictionary's unspecified key enumeration order; an
                // index outside 0 to Count-1 returns the empty string.
                if(index >= 0 && index < keys.Length)
                    return (connectionStrings[keys[index]]);
                else
                    return string.Empty;
            }
        }

        public string this[string name]
        {
            get
            {
                string value = string.Empty;
                // A missing name leaves value as null, so null is returned; a null name throws
                // ArgumentNullException.
                connectionStrings.TryGetValue(name, out value);
                return value;
            }
        }

        public string DefaultConnectionString
        {
            get { return this[DefaultConnectionStringName]; }
        }

        public string DefaultConnectionStringName
        {
            get
            {
                // Assigning null or the empty string brings back the built-in name, so the default
                // name can never be empty.
                if(string.IsNullOrEmpty(newDefaultConnectionStringName))
                    return _DefaultConnectionStringName;
                else
                    return newDefaultConnectionStringName;
            }
            set
            {
                newDefaultConnectionStringName = value;
            }
        }

        public string[] AllKeys
        {
            get
            {
                return connectionStrings.Keys.ToArray();
            }
        }

        public KeyValuePair<string, string>[] AllConnectionStrings
        {
            get
            {
                // Returns a new array of pairs in enumeration order, so changing the array does
                // not change this provider.
                return connectionStrings.ToArray();
            }
        }

        public bool HasKey(string name)
        {
            return connectionStrings.ContainsKey(name);
        }

        #endregion Public Properties
    }
}
