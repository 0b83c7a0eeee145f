/*
 * Pairs a UserAttribute definition with one user's value and tracks whether that value was
 * assigned after construction. ToString writes dates in the yyyyMMdd HH:mm:ss.fff form that
 * UserAttributes.UserAttributeToProperType tries first when reading them back. The Equals
 * overloads compare values by the attribute's SettingType, not by reference.
 */
using System;

using Obrovio.Common.Settings;
namespace Obrovio.Common.Security
{
	/// <summary>
	/// User Attribute with its value
	/// </summary>
	public class MembershipUserAttribute
	{
		private UserAttribute attribute;
		private Object value;
		private Boolean isModified;

		/// <summary>
		/// Lets the caller set the modified flag directly; the two-argument constructor below
		/// always starts it false.
		/// </summary>
		internal MembershipUserAttribute(UserAttribute attribute, Object value, bool isModified)
		{
			this.attribute = attribute;
			this.value = value;
			this.isModified = isModified;
		}

		internal MembershipUserAttribute(UserAttribute attribute, Object value)
		{
			this.attribute = attribute;
			this.value = value;
			isModified = false;
		}

		public override String ToString()
		{
			if (this.value == null)
				return String.Empty;
			else if (this.value is DateTime) return ((DateTime)this.value).ToString("yyyyMMdd HH:mm:ss.fff");
			else
				return this.value.ToString();
		}

		public UserAttribute Attribute
		{
			get { return attribute; }
		}
		public Object Value
		{
			get { return value; }
			// Any assignment marks the attribute modified, even when the new value equals the old
			// one.
			set
			{
				this.value = value;
				isModified = true;
			}
		}

		public Boolean IsModified
		{
			get { return isModified; }
		}

		/// <summary>
		/// Two null values are equal and a single null is not. When both attributes share a
		/// SettingType, both values are converted to it, so for Int the values "7" and 7 are equal.
		/// When the types differ, the string forms are compared. A value that cannot be converted
		/// makes Convert throw.
		/// </summary>
		public Boolean Equals(MembershipUserAttribute ua)
		{
			if (ua == null)
				return false;
			else if (Value == null && ua.Value == null)
				return true;
			else if (Value == null || ua.Value == null)
				return false;

			if (this.Attribute.Type == ua.Attribute.Type)
			{
				switch (Attribute.Type)
				{
					case SettingType.Boolean: return Convert.ToBoolean(Value) == Convert.ToBoolean(ua.Value);
					case SettingType.DateTime: return Convert.ToDateTime(Value) == Convert.ToDateTime(ua.Value);
					case SettingType.Double: return Convert.ToDouble(Value) == Convert.ToDouble(ua.Value);
					case SettingType.Int: return Convert.ToInt32(Value) == Convert.ToInt32(ua.Value);
					default:// .String
						return Convert.ToString(Value) == Convert.ToString(ua.Value);
				}
			}
			else return Convert.ToString(Value) == Convert.ToString(ua.Value); 
		}

		/// <summary>
		/// Compares this value with a raw value, converting both by this attribute's SettingType as
		/// the overload above does.
		/// </summary>
		public bool Equals(object value)
		{
			if (this.Value == null && value == null)
				return true;
			else if (this.Value == null || value == null)
				return false;

			switch (Attribute.Type)
			{
				case SettingType.Boolean: return Convert.ToBoolean(Value) == Convert.ToBoolean(value);
				case SettingType.DateTime: return Convert.ToDateTime(Value) == Convert.ToDateTime(value);
				case SettingType.Double: return Convert.ToDouble(Value) == Convert.ToDouble(value);
				case SettingType.Int: return Convert.ToInt32(Value) == Convert.ToInt32(value);
				default:
					return Convert.ToString(Value) == Convert.ToString(value);

			}
		}

	}


}
