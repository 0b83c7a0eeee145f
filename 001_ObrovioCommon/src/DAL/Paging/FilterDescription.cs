/*
 * Describes one leaf filter condition and renders it for a filter XML element by reflecting over a
 * model type. GetFilterXml joins GetSqlFieldName, GetFilterType and GetFilterValue, and each of
 * these looks up the public property named by field on the model type.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Obrovio.Common.Enums;

namespace Obrovio.Common.DAL.Paging
{
	public class FilterDescription : IFilterNode, ICloneable
	{
		public FilterOperator @operator { get; set; }
		public string field { get; set; }
		public object value { get; set; }

		/// <summary>
		/// A property carrying exactly ColumnAttribute yields that attribute's Name, or field when
		/// Name is null. A property without the attribute yields field. An unknown property yields
		/// an empty string, and so does a null field.
		/// </summary>
		public string GetSqlFieldName(Type modelType)
		{
			if (!string.IsNullOrEmpty(this.field))
			{
				var propertyInfo = modelType.GetProperty(this.field);
				if (propertyInfo != null)
				{
					// The type comparison is exact, so an attribute derived from ColumnAttribute
					// is not picked up here.
					if (propertyInfo.GetCustomAttributes(true).FirstOrDefault(ca => ca.GetType() == typeof(ColumnAttribute)) is ColumnAttribute columnAttribute)
					{
						return columnAttribute.Name ?? this.field;
					}
				}
				else
				{
					return string.Empty;
				}
			}
			return this.field ?? string.Empty;
		}
		/// <summary>
		/// Nullable types are unwrapped first, so int? maps like Int32 to int. Double maps to
		/// numeric, and DateTime, Guid or string fall to string. Enums outside the System namespace
		/// map to int.
		/// </summary>
		private string GetFilterTypeFromType(Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (type.Namespace == "System")
			{
				switch (type.Name)
				{
					case "Boolean":
					case "Byte":
					case "SByte":
					case "Int16":
					case "Int32":
					case "Int64":
					case "UInt16":
					case "UInt32":
					case "UInt64":
						return "int";
					case "Decimal":
					case "Single":
					case "Double":
						return "numeric";
					default:
						return "string";
				}
			}
			else if (type.IsEnum)
				return "int";
			else
				return "string";
		}

		public string GetFilterType(Type modelType)
		{
			var propertyInfo = modelType.GetProperty(this.field);
			return GetFilterTypeFromType(propertyInfo.PropertyType);
		}

		public override string ToString()
		{
			return $"{this.field} {this.@operator} '{(this.value == null ? string.Empty : this.value.ToString())}'";
		}

		/// <summary>
		/// DateTime properties are formatted as yyyy-MM-dd HH:mm:ss.fff after GetLocalTime. A
		/// JsonElement value is parsed from its text, and text that does not parse gives an empty
		/// string.
		/// </summary>
		public string GetFilterValue(Type modelType)
		{
			if (this.value == null)
				return string.Empty;

			var propertyInfo = modelType.GetProperty(this.field);
			if (propertyInfo.PropertyType == typeof(DateTime) || propertyInfo.PropertyType == typeof(DateTime?))
			{
				var valueType = this.value.GetType().Name;
				if (valueType == "JsonElement") //workaround for System.Text.Json
				{
					if (DateTime.TryParse(this.value.ToString(), out DateTime dateTimeUtc))
					{
						return dateTimeUtc.GetLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff");
					}

				}
				else
				{
					return Convert.ToDateTime(this.value).GetLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff");
				}
				return string.Empty;
			}
			else
				return this.value.ToString();
		}

		XElement IFilterNode.GetFilterXml(XNamespace xNamespace, Type modelType)
		{
			return new XElement(xNamespace + "Filter",
				new XAttribute("operator", this.@operator.ToString()),
				new XAttribute("filtertype", this.GetFilterType(modelType)),
				new XAttribute("field", this.GetSqlFieldName(modelType) ?? string.Empty),
				new XAttribute("value", this.GetFilterValue(modelType)));
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// The copy is shallow: value is the same object reference as in the original.
		/// </summary>
		public FilterDescription Clone()
		{
			return new FilterDescription
			{
				@operator = this.@operator,
				field = this.field,
				value = this.value,
			};
		}
	}
}
