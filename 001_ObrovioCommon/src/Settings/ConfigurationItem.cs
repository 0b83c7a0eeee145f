using Newtonsoft.Json;

namespace Obrovio.Common.Settings
{
    /// <summary>
    /// Typed handle to a named, optionally scoped setting. It stores only the name and scope and
    /// looks the Setting up again on every access, so it sees later changes.
    /// </summary>
    public sealed class ConfigurationItem<T>
    {
        /// <summary>
        /// Returns the raw <see cref="Setting"/> for this <see cref="ConfigurationItem{T}"/>.
        /// </summary>
        public Setting Setting
        {
            get
            {
                // Get the setting using the name and scope of this ConfigurationItem.
                // If it's scoped, get the specified override value.
                if (isScoped)
                {
                    return ApplicationContext.Current.Settings[name, scopeName];
                }
                // Otherwise, just get the default setting value.
                else
                {
                    return ApplicationContext.Current.Settings[name];
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of this Setting.
        /// </summary>
        public T Value
        {
            get
            {
                // A custom getter replaces the lookup completely; the cast below is skipped.
                if (getSettingValue != null)
                {
                    return getSettingValue(this);
                } else
                {
                    // A direct cast: it throws InvalidCastException if the stored object is not a
                    // T, and it does no type conversion such as long to int.
                    return (T)Setting.Value;
                }
            }
            set
            {
                // A custom setter replaces the write completely; Setting is not touched.
                if (setSettingValue != null)
                {
                    setSettingValue(this, value);
                }
                else
                {
                    Setting.Value = value;
                }
            }
        }

        #region Implicit Operators

        /// <summary>
        /// The value is read at the moment of conversion, so a cached T does not follow later
        /// changes. A null item throws.
        /// </summary>
        public static implicit operator T(ConfigurationItem<T> ci) => ci.Value;

        #endregion

        #region Settings for this particular ConfigurationItem

        private bool isScoped;
        private string name;
        private string scopeName;

        #endregion

        #region Constructor/s

        /// <summary>
        /// Create a configuration item that refers to a particular value in the settings system.
        /// </summary>
        public ConfigurationItem(string name) : this(name, string.Empty, null, null) { }

        /// <summary>
        /// Create a configuration item that refers to a particular value in the settings system.
        /// </summary>
        public ConfigurationItem(string name, string scopeName) : this(name, scopeName, null, null) { }

        /// <summary>
        /// Create a configuration item that refers to a particular value in the settings system.
        /// </summary>
        public ConfigurationItem(string name, string scopeName, GetSettingValue getSettingValue, SetSettingValue setSettingValue = null)
        {
            this.name = name;
            this.scopeName = scopeName;
            this.isScoped = !string.IsNullOrEmpty(scopeName);
            this.getSettingValue = getSettingValue;
            this.setSettingValue = setSettingValue;
        }

        #endregion

        public delegate T GetSettingValue(ConfigurationItem<T> configurationItem);
        private GetSettingValue getSettingValue;

        public delegate void SetSettingValue(ConfigurationItem<T> configurationItem, T newValue);
        private SetSettingValue setSettingValue;

        public override string ToString()
        {
            string valueString = string.Empty;
            // Value is evaluated twice; with a custom getter, both calls can differ or cause side
            // effects.
            if (Value != null) valueString = Value.ToString();

            if (isScoped)
            {
                return $"{name}[{scopeName}] = {valueString}";
            }
            else
            {
                return $"{name} = {valueString}";
            }
        }
    }
}
