/*
 * Declares a settings store addressed by name, or by name plus scope, with typed creation
 * overloads, removal, existence checks and listings of applications and machines. It also raises
 * created, removed and updated events and has a switch for auditing.
 */
using System;
using System.Collections.Generic;

namespace Obrovio.Common.Settings
{
	public interface ISettingsManager
    {
        event SettingsManagerBase.SettingEvent OnSettingCreated;
        event SettingsManagerBase.SettingEvent OnSettingRemoved;
        event SettingsManagerBase.SettingEvent OnSettingUpdated;
        void DisableAuditing();
        void EnableAuditing();
        public bool Exists(string name);
		public bool Exists(string name, string scopeName);
        List<string> GetApplicationNames();
        List<KeyValuePair<string, int>> GetApplications();
        List<string> GetMachineNames();
        Setting this[string name] { get; }
        Setting this[string name, string scopeName] { get; }
        public int Count { get; }
		public bool NewScope(string name, string scopeName);
        public bool NewSetting(string name, bool value);

        public bool NewSetting(string name, DateTime value);

        public bool NewSetting(string name, double value);
        public bool NewSetting(string name, int value);

        public bool NewSetting(string name, string value);

        /// <summary>
        /// Scoped overloads take a scope name and its ScopeType as well as the value, while
        /// unscoped ones take only the name and the value.
        /// </summary>
        public bool NewSetting(string name, string scopeName, ScopeType scopeType, bool value);

        public bool NewSetting(string name, string scopeName, ScopeType scopeType, DateTime value);

        public bool NewSetting(string name, string scopeName, ScopeType scopeType, double value);

        public bool NewSetting(string name, string scopeName, ScopeType scopeType, int value);
        public bool NewSetting(string name, string scopeName, ScopeType scopeType, string value);

		public bool Remove(string name);
		public bool Remove(string name, string scopeName);
	}

	/// <summary>
	/// The enum is byte-backed, so Custom at 255 is the top of the range, apart from 1 to 3.
	/// </summary>
	public enum ScopeType : byte
	{
		Global = 1,
		Application = 2,
		Machine = 3,
		Custom = 255
	}

	/// <summary>
	/// NOT_SET takes the byte maximum, 255, which leaves 1 to 6 for real value kinds.
	/// </summary>
	public enum SettingType : byte
	{
		Int = 1,
		Double = 2,
		DateTime = 3,
		String = 4,
		Boolean = 5,
		Password = 6,
		NOT_SET = 255
	}
}
