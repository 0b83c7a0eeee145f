/*
 * Reads attributes on enum members by reflection: the Description text, the description with a
 * fallback to the member name, and the Order of a DisplayAttribute.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Obrovio.Common.Attributes;

namespace Obrovio.Common;

public static class EnumEx
{
	public static string GetDescription(this Enum value)
	{
		var type = value.GetType();
		// Enum.GetName gives null for values that are not one defined member, such as flag
		// combinations, so those return null here.
		string? memberName = Enum.GetName(type, value);
		if (memberName != null)
		{
			var field = type.GetField(memberName);
			if (field != null)
			{
				var attr = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
				if (attr != null)
				{
					return attr.Description;
				}
			}
		}

		return null;
	}

	public static string GetEnumDescriptionOrName(this Enum e)
	{
		// For undefined values or flag combinations ToString gives a number or a comma list, which
		// GetMember cannot find, so the result is empty; a member without a Description returns
		// its name.
		var enumDescription = e.ToString();
		var enumType = e.GetType();
		var memberInfos = enumType.GetMember(enumDescription);
		if (memberInfos is null || memberInfos.Length == 0)
			return string.Empty;
		var enumMemberInfo = memberInfos[0];
		var descriptionAttributes = enumMemberInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
		if (!descriptionAttributes.Any())
			return enumDescription;
		return (descriptionAttributes[0] as DescriptionAttribute).Description;
	}

	public static int? GetDisplayOrder(this Enum value)
	{
		var type = value.GetType();
		string? memberName = Enum.GetName(type, value);
		if (memberName != null)
		{
			var field = type.GetField(memberName);
			if (field != null)
			{
				var attr = Attribute.GetCustomAttribute(field, typeof(DisplayAttribute)) as DisplayAttribute;
				if (attr != null)
				{
					return attr.Order;
				}
			}
		}

		return null;
	}
}
