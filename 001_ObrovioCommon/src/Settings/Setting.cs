/*
 * Holds one named, scoped configuration value of a single declared type, built either in memory or
 * from a data row, and tracks whether it is new or modified. Each typed property accepts writes
 * only when the declared SettingType matches; otherwise it throws. A write follows the same
 * sequence: compare, raise OnSettingChanging so a handler can veto, store, mark modified, stamp
 * DateChanged, then raise OnSettingChanged. The untyped Value property converts its input and
 * routes it to the matching typed property, and the constructors load their initial value through
 * it. Password values live in a SecureString and are encrypted or decrypted through AESEncryptor,
 * keyed by the setting's Name.
 */
namespace Obrovio.Common.Settings
{
    using System;
    using System.Data;
    using System.Security;

    public class Setting
    {
        #region Delegates and Events

        /// <summary>
        /// Raised before a typed value is stored; a handler that sets cancel to true leaves the
        /// stored value, flags and DateChanged untouched, and OnSettingChanged is not raised.
        /// </summary>
        public delegate void SettingChanging(Setting setting, object oldValue, object newValue, ref bool cancel);
        public event SettingChanging OnSettingChanging;

        /// <summary>
        /// Raised after a typed value has been stored and DateChanged stamped; Description changes
        /// and Update do not raise it.
        /// </summary>
        public event SettingsManagerBase.SettingEvent OnSettingChanged;

        #endregion Delegates and Events

        #region Internal Enumerated Constants

        /// <summary>
        /// Column ordinals used by the DataRow constructor, so the row's columns must arrive in
        /// this order.
        /// </summary>
        private const Int32 C_Name = 0;
        private const Int32 C_Scope = 1;
        private const Int32 C_Description = 2;
        private const Int32 C_Date = 3;
        /// <summary>
        /// This column's value is unboxed as a Byte before the cast to SettingType, so the row must
        /// hold it as a Byte.
        /// </summary>
        private const Int32 C_DateType = 4;
        private const Int32 C_Int = 5;
        private const Int32 C_Double = 6;
        private const Int32 C_DateTime = 7;
        private const Int32 C_String = 8;
        private const Int32 C_Boolean = 9;
        /// <summary>
        /// This column is cast straight to ScopeType, so its boxed type must match that enum's
        /// underlying type.
        /// </summary>
        private const Int32 C_ScopeType = 10;

        #endregion Internal Enumerated Constants

        #region Instance Variables

        /// <summary>
        /// Set by every successful typed write and by Description, and cleared by the constructors
        /// and Update.
        /// </summary>
        private Boolean isModified;
        private Boolean isNew;
        private Int32? iValue;
        private Double? dValue;
        private DateTime? dtValue;
        private Boolean? bValue;
        private String strValue;
        private String desc;
        /// <summary>
        /// Backing store for Password settings only. The DataRow constructor fills it, and
        /// Password_Value creates it if it is still null.
        /// </summary>
        private SecureString secString;

        #endregion Instance Variables

        #region Constructors

        internal Setting(String name, SettingType type, DateTime dtChanged, Object value)
            : this(name, type, dtChanged, value, String.Empty, ScopeType.Application)
        {
        }

        /// <summary>
        /// Value is assigned before DateChanged and isModified. The setter stamps DateTime.Now and
        /// sets the modified flag, and the two lines after it overwrite both, so a freshly built
        /// setting carries dtChanged and is not marked modified.
        /// </summary>
        internal Setting(String name, SettingType type, DateTime dtChanged, Object value, String scopeName,
                         ScopeType settingScope)
        {
            this.Name = name;
            this.ScopeName = scopeName;
            this.SettingType = type;
            this.Value = value;
            this.DateChanged = dtChanged;
            this.isModified = false;
            this.isNew = true;
            this.SettingScope = settingScope;
        }

        /// <summary>
        /// Clones a setting into a different scope name and throws if the scope names are equal.
        /// The value passes through the Value getter and setter, so a Password is copied as plain
        /// text into a new SecureString.
        /// </summary>
        internal Setting(Setting copy, String newScope)
        {
            if (copy.ScopeName != newScope)
            {
                this.Name = copy.Name;
                this.ScopeName = newScope;
                this.SettingType = copy.SettingType;
                this.Value = copy.Value;
                this.DateChanged = copy.DateChanged;
                this.isModified = false;
                this.isNew = true;
                this.SettingScope = copy.SettingScope;
            }
            else
                throw new InvalidOperationException($"Cannot create setting '{copy.Name}' with the same scope '{newScope}'.");
        }

        /// <summary>
        /// Loads a stored setting. Only the column matching SettingType is read, and every other
        /// typed field is nulled. isNew and isModified keep their default of false, because the row
        /// already reflects stored state.
        /// </summary>
        public Setting(DataRow dr)
        {
            this.Name = dr[C_Name].ToString();
            this.ScopeName = dr[C_Scope].ToString();
            this.desc = dr.IsNull(C_Description) ? String.Empty : dr[C_Description].ToString();
            this.DateChanged = (DateTime)dr[C_Date];
            this.SettingType = (SettingType)(Byte)dr[C_DateType];
            this.SettingScope = (ScopeType)dr[C_ScopeType];
            switch (this.SettingType)
            {
                case SettingType.Int:
                    this.iValue = dr.IsNull(C_Int) ? default(Int32?) : (Int32?)dr[C_Int];
                    this.dValue = null;
                    this.dtValue = null;
                    this.strValue = null;
                    this.bValue = null;
                    break;
                
                case SettingType.Double:
                    this.iValue = null;
                    this.dValue = dr.IsNull(C_Double) ? default(Double?) : (Double)dr[C_Double];
                    this.dtValue = null;
                    this.strValue = null;
                    this.bValue = null;
                    break;
                
                case SettingType.DateTime:
                    this.iValue = null;
                    this.dValue = null;
                    this.dtValue = dr.IsNull(C_DateTime) ? default(DateTime?) : (DateTime?)dr[C_DateTime];
                    this.strValue = null;
                    this.bValue = null;
                    break;
                
                case SettingType.String:
                    this.iValue = null;
                    this.dValue = null;
                    this.dtValue = null;
                    this.strValue = dr.IsNull(C_String) ? null : (String)dr[C_String];
                    this.bValue = null;
                    break;
                
                case SettingType.Boolean:
                    this.iValue = null;
                    this.dValue = null;
                    this.dtValue = null;
                    this.strValue = null;
                    this.bValue = dr.IsNull(C_Boolean) ? default(Boolean?) : (Boolean?)dr[C_Boolean];
                    break;
                
                // A Password is stored encrypted in the string column and decrypted with the
                // setting's Name as key. An empty column or an empty decrypt result leaves an
                // empty SecureString.
                case SettingType.Password:
                    this.iValue = null;
                    this.dValue = null;
                    this.dtValue = null;
                    this.strValue = null;
                    this.bValue = null;
                    this.secString = new SecureString();
                    String tmp = dr.IsNull(C_String) ? String.Empty : (String)dr[C_String];

                    tmp = this.Decrypt(tmp, this.Name);
                    if (String.IsNullOrEmpty(tmp) == false)
                        foreach (Char c in tmp)
                            this.secString.AppendChar(c);

                    tmp = null;
                    break;
                
                default:
                    break;
            }
        }

        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Inverse of Encrypt. Both pass the same fixed parameters, so text encrypted under one
        /// Name decrypts only under that same Name.
        /// </summary>
        private String Decrypt(String value, String key)
        {
            return AESEncryptor.Decrypt(value, key, "s@lt", "SHA1", 2, "@1B2c3D4e5F6g7H8", 256, new System.Text.UTF8Encoding());
        }

        private String Encrypt(String value, String key)
        {
            return AESEncryptor.Encrypt(value, key, "s@lt", "SHA1", 2, "@1B2c3D4e5F6g7H8", 256, new System.Text.UTF8Encoding());
        }

        #endregion Private Methods

        #region Public Attributes

        public String Name
        {
            get;
            private set;
        }

        public String ScopeName
        {
            get;
            private set;
        }

        public SettingType SettingType
        {
            get;
            private set;
        }

        public DateTime DateChanged
        {
            get;
            private set;
        }

        public ScopeType SettingScope
        {
            get;
            private set;
        }

        /// <summary>
        /// Unlike the typed values, this setter has no equality check and raises no events, but it
        /// still marks the setting modified and stamps DateChanged.
        /// </summary>
        public String Description
        {
            get { return this.desc; }
            set
            {
                this.desc = value;
                this.isModified = true;
                this.DateChanged = DateTime.Now;
            }
        }

        public Int32? Int_Value
        {
            get { return this.iValue; }
            set
            {
                if (this.SettingType == SettingType.Int)
                {
                    // The write proceeds when the new value differs or the current value is null,
                    // so assigning null to a null value still raises both events and marks the
                    // setting modified.
                    if ((this.iValue.HasValue && this.iValue != value) || this.iValue.HasValue == false)
                    {
                        Boolean cancel = false;
                        this.OnSettingChanging?.Invoke(this, this.iValue, value, ref cancel);

                        if (cancel)
                            return;

                        this.iValue = value;
                        this.isModified = true;
                        this.DateChanged = DateTime.Now;
                        this.OnSettingChanged?.Invoke(this);
                    }
                }
                else
                    throw new InvalidOperationException();
            }
        }

        public Double? Double_Value
        {
            get { return this.dValue; }
            set
            {
                if (this.SettingType == SettingType.Double)
                {
                    // Same rule as Int_Value: the write is skipped only when a stored value equals
                    // the new one.
                    if ((this.dValue.HasValue && this.dValue != value) || this.dValue.HasValue == false)
                    {
                        Boolean cancel = false;
                        this.OnSettingChanging?.Invoke(this, this.dValue, value, ref cancel);

                        if (cancel)
                            return;

                        this.dValue = value;
                        this.isModified = true;
                        this.DateChanged = DateTime.Now;
                        this.OnSettingChanged?.Invoke(this);
                    }
                }
                else
                    throw new InvalidOperationException();
            }
        }

        public DateTime? DateTime_Value
        {
            get { return this.dtValue; }
            set
            {
                if (this.SettingType == SettingType.DateTime)
                {
                    // Same rule as Int_Value: the write is skipped only when a stored value equals
                    // the new one.
                    if ((this.dtValue.HasValue && this.dtValue != value) || this.dtValue.HasValue == false)
                    {
                        Boolean cancel = false;
                        this.OnSettingChanging?.Invoke(this, this.dtValue, value, ref cancel);

                        if (cancel)
                            return;

                        this.dtValue = value;
                        this.isModified = true;
                        this.DateChanged = DateTime.Now;
                        this.OnSettingChanged?.Invoke(this);
                    }
                }
                else
                    throw new InvalidOperationException();
            }
        }

        public Boolean? Bool_Value
        {
            get { return this.bValue; }
            set
            {
                if (this.SettingType == SettingType.Boolean)
                {
                    // Same rule as Int_Value: the write is skipped only when a stored value equals
                    // the new one.
                    if ((this.bValue.HasValue && this.bValue != value) || this.bValue.HasValue == false)
                    {
                        Boolean cancel = false;
                        this.OnSettingChanging?.Invoke(this, this.bValue, value, ref cancel);

                        if (cancel)
                            return;

                        this.bValue = value;
                        this.isModified = true;
                        this.DateChanged = DateTime.Now;
                        this.OnSettingChanged?.Invoke(this);
                    }
                }
                else
                    throw new InvalidOperationException();
            }
        }

        public String String_Value
        {
            get { return this.strValue; }
            set
            {
                if (this.SettingType == SettingType.String)
                {
                    // CompareOrdinal treats two nulls as equal, so unlike the nullable setters,
                    // null over null raises no events. For example, "a" over "A" differs and
                    // proceeds.
                    if (String.CompareOrdinal(this.strValue, value) != 0)
                    {
                        Boolean cancel = false;
                        this.OnSettingChanging?.Invoke(this, this.strValue, value, ref cancel);

                        if (cancel)
                            return;

                        this.strValue = value;
                        this.isModified = true;
                        this.DateChanged = DateTime.Now;
                        this.OnSettingChanged?.Invoke(this);
                    }
                }
                else
                    throw new InvalidOperationException();
            }
        }

        public String Password_Value
        {
            get
            {
                // Returns the SecureString contents as an ordinary string.
                return this.secString.ConvertToUnsecureString();
            }
            set
            {
                // A Password write has no equality check, so every accepted assignment raises both
                // events. The handler receives null as the old value, so the previous password is
                // never passed out.
                if (this.SettingType == SettingType.Password)
                {
                    Boolean cancel = false;
                    this.OnSettingChanging?.Invoke(this, null, value, ref cancel);

                    if (cancel)
                        return;

                    if (this.secString == null)
                        this.secString = new SecureString();

                    // Clearing before appending replaces the old characters instead of adding to
                    // them.
                    this.secString.Clear();
                    foreach (Char c in value)
                        this.secString.AppendChar(c);

                    this.isModified = true;
                    this.DateChanged = DateTime.Now;
                    this.OnSettingChanged?.Invoke(this);
                }
                else
                    throw new InvalidOperationException();
            }
        }

        public Object Value
        {
            get
            {
                // Returns the field for the declared type, boxed. Any type not listed yields null.
                switch (this.SettingType)
                {
                    case SettingType.Boolean:
                        return this.bValue;
                    
                    case SettingType.DateTime:
                        return this.dtValue;
                    
                    case SettingType.Double:
                        return this.dValue;
                    
                    case SettingType.Int:
                        return this.iValue;
                    
                    case SettingType.String:
                        return this.strValue;
                    
                    case SettingType.Password:
                        return this.secString.ConvertToUnsecureString();

                    default:
                        return null;
                }
            }
            set
            {
                // Converts the input to the declared type with Convert.ChangeType and then goes
                // through the typed setter, so the type check, events and flags apply. For an Int
                // setting, the string "42" becomes 42 before Int_Value runs. An unlisted type is
                // silently ignored.
                switch (this.SettingType)
                {
                    case SettingType.Boolean:
                        this.Bool_Value = (Boolean)Convert.ChangeType(value, TypeCode.Boolean);
                        break;

                    case SettingType.DateTime:
                        this.DateTime_Value = (DateTime)Convert.ChangeType(value, TypeCode.DateTime);
                        break;

                    case SettingType.Double:
                        this.Double_Value = (Double)Convert.ChangeType(value, TypeCode.Double);
                        break;

                    case SettingType.Int:
                        this.Int_Value = (Int32)Convert.ChangeType(value, TypeCode.Int32);
                        break;

                    case SettingType.String:
                        this.String_Value = (String)Convert.ChangeType(value, TypeCode.String);
                        break;
                    
                    case SettingType.Password:
                        this.Password_Value = (String)Convert.ChangeType(value, TypeCode.String);
                        break;
                }
            }
        }

        #endregion Public Attributes

        #region Internal Attributes

        /// <summary>
        /// Read and reset by the owning manager when it persists settings.
        /// </summary>
        internal Boolean IsModified
        {
            get { return this.isModified; }
            set { this.isModified = value; }
        }

        internal Boolean IsNew
        {
            get { return this.isNew; }
            set { this.isNew = value; }
        }

        /// <summary>
        /// Produces the text that the DataRow constructor expects in the string column:
        /// Password_Value encrypted under Name. Any other type throws.
        /// </summary>
        internal String EncryptedPassword
        {
            get
            {
                if (this.SettingType == SettingType.Password)
                    return this.Encrypt(this.Password_Value, this.Name);
                else
                    throw new InvalidOperationException();
            }
        }

        #endregion Internal Attributes

        #region Internal Methods

        /// <summary>
        /// Takes over another instance's stored values and description by direct field copy, so no
        /// events are raised. It marks the setting as neither new nor modified. Name, scope and
        /// type are left as they are. The SecureString reference is assigned rather than copied, so
        /// both instances then hold the same object.
        /// </summary>
        internal void Update(Setting newSetting)
        {
            this.iValue = newSetting.iValue;
            this.dValue = newSetting.dValue;
            this.dtValue = newSetting.dtValue;
            this.bValue = newSetting.bValue;
            this.strValue = newSetting.strValue;
            this.desc = newSetting.desc;
            this.secString = newSetting.secString;
            this.DateChanged = newSetting.DateChanged;
            this.isModified = false;
            this.isNew = false;
        }

        #endregion Internal Methods
    }
}
