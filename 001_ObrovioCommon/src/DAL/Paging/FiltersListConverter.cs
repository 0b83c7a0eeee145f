/*
 * Converts the filter tree between a JSON array and a List of IFilterNode for System.Text.Json.
 * Read hands the array to GetArray, which calls GetIFilterObject for each object, and
 * GetIFilterObject calls GetArray again for a nested filters array. Both methods share one reader
 * passed by ref, and each returns with the reader on its own closing token. Write walks the list
 * the same way, and WriteFilterContainer calls Write for the children.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using Obrovio.Common.Enums;

namespace Obrovio.Common.DAL.Paging
{
	internal class FiltersListConverter : JsonConverter<List<IFilterNode>>
	{
		/// <summary>
		/// An object with a logic property becomes a FilterContainer, and any other object becomes
		/// a FilterDescription whose operator defaults to eq. Properties may come in any order
		/// because the node is built only at EndObject.
		/// </summary>
		private IFilterNode GetIFilterObject(ref Utf8JsonReader reader)
		{
			IFilterNode result = null;
			List<IFilterNode> filters = null;
			FilterLogic? logic = null;
			FilterOperator @operator = FilterOperator.eq;
			string field = null;
			object value = null;

			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndObject)
				{
					if (logic != null)
					{
						result = new FilterContainer
						{
							logic = logic.Value,
							filters = filters
						};
					}
					else
					{
						result = new FilterDescription
						{
							field = field,
							@operator = @operator,
							value = value
						};
					}
					break;
				}

				if (reader.TokenType == JsonTokenType.PropertyName)
				{
					var propertyName = reader.GetString();
					if (string.IsNullOrEmpty(propertyName))
					{
						throw new JsonException("Property is null");
					}

					// Moves the reader from the property name onto its value token, which each
					// branch below reads.
					if (!reader.Read())
					{
						throw new JsonException("Value is null");
					}

					if (propertyName == "filters")
					{
						// Only an array value is read into filters.
						if (reader.TokenType == JsonTokenType.StartArray)
						{
							filters = GetArray(ref reader);
						}
					}
					if (propertyName == "logic")
					{
						// GetString throws for a non-string token. A JSON null gives null, which
						// fails TryParse and throws.
						var logicVal = reader.GetString();
						if (Enum.TryParse(logicVal, out FilterLogic logicresult))
							logic = logicresult;
						else
							throw new ArgumentOutOfRangeException(nameof(FilterLogic), "Value: " + logicVal);
					}
					if (propertyName == "operator")
					{
						var operatorVal = reader.GetString();
						if (!Enum.TryParse(operatorVal, out @operator))
							throw new ArgumentOutOfRangeException(nameof(FilterOperator), "Value: " + operatorVal);
					}
					if (propertyName == "field")
					{
						field = reader.GetString();
					}
					if (propertyName == "value")
					{
						// Numbers become decimal, so 5 is stored as 5m. Any other token, such as a
						// nested object, makes GetString throw.
						switch (reader.TokenType)
						{
							case JsonTokenType.Number:
								value = reader.GetDecimal(); break;
							case JsonTokenType.True:
								value = true; break;
							case JsonTokenType.False:
								value = false; break;
							case JsonTokenType.Null:
								value = null; break;
							default:
								value = reader.GetString(); break;
						}
					}
				}
			}
			return result;
		}

		private List<IFilterNode> GetArray(ref Utf8JsonReader reader)
		{
			List<IFilterNode> nodes = new List<IFilterNode>();
			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndArray)
				{
					break;
				}

				if (reader.TokenType == JsonTokenType.StartObject)
				{
					nodes.Add(GetIFilterObject(ref reader));
				}
			}
			return nodes;
		}

		/// <summary>
		/// Returns null unless the reader is on StartArray.
		/// </summary>
		public override List<IFilterNode> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			List<IFilterNode> result = null;

			if (reader.TokenType == JsonTokenType.StartArray)
			{
				result = GetArray(ref reader);
			}

			return result;
		}

		private void WriteFilterDescription(Utf8JsonWriter writer, FilterDescription filterDescription, JsonSerializerOptions options)
		{
			writer.WriteStartObject();
			writer.WritePropertyName("field");
			writer.WriteStringValue(filterDescription.field);
			writer.WritePropertyName("operator");
			writer.WriteStringValue(filterDescription.@operator.ToString().ToLowerInvariant());
			writer.WritePropertyName("value");
			// Values are written by runtime type, checked in this order: null, bool, string,
			// numeric, Guid, DateTime, then ToStringSafe text.
			if (filterDescription.value == null)
			{
				writer.WriteNullValue();
			}
			else if (filterDescription.value is bool)
			{
				bool val = (bool)filterDescription.value;
				writer.WriteBooleanValue(val);
			}
			else if (filterDescription.value is string)
			{
				writer.WriteStringValue(filterDescription.value.ToString());
			}
			else if (filterDescription.value.IsNummeric())
			{
				bool v = false;
				if (filterDescription.value is IConvertible conv)
				{
					// Integral type codes go through Convert.ToInt64, so a UInt64 above
					// long.MaxValue throws OverflowException. Single, Double and Decimal go
					// through decimal.
					switch (conv.GetTypeCode())
					{
						case TypeCode.Byte:
						case TypeCode.SByte:
						case TypeCode.Int16:
						case TypeCode.UInt16:
						case TypeCode.Int32:
						case TypeCode.UInt32:
						case TypeCode.Int64:
						case TypeCode.UInt64: writer.WriteNumberValue(Convert.ToInt64(filterDescription.value)); v = true; break;
						case TypeCode.Single:
						case TypeCode.Double:
						case TypeCode.Decimal: writer.WriteNumberValue(Convert.ToDecimal(filterDescription.value)); v = true; break;
					}
				}
				// With no matching type code, the text decides. 42 parses as both long and decimal
				// with equal values, so it is written as the integer 42. 4.5 fails long parsing
				// and is written as the decimal 4.5. Text that parses as neither leaves dec and
				// convdec2 at 0, so 0 is written.
				if (!v)
				{
					bool convdec = decimal.TryParse(filterDescription.value.ToString(), out decimal dec);
					bool convlong = long.TryParse(filterDescription.value.ToString(), out long lng);
					decimal convdec2 = 0;
					if (convdec && convlong)
					{
						convdec2 = Convert.ToDecimal(lng);
					}
					if ((convlong && !convdec) || (convdec2 == dec))
					{
						writer.WriteNumberValue(lng);
					}
					else
					{
						writer.WriteNumberValue(dec);
					}
				}
			}
			else if (filterDescription.value is Guid)
			{
				Guid val = (Guid)filterDescription.value;
				writer.WriteStringValue(val);
			}
			else if (filterDescription.value is DateTime)
			{
				DateTime val = (DateTime)filterDescription.value;
				writer.WriteStringValue(val);
			}
			else
			{
				writer.WriteStringValue(filterDescription.value.ToStringSafe());
			}
			writer.WriteEndObject();
		}

		private void WriteFilterContainer(Utf8JsonWriter writer, FilterContainer value, JsonSerializerOptions options)
		{
			writer.WriteStartObject();
			writer.WritePropertyName("logic");
			// Logic is lowercased like the operator above. The case-sensitive Enum.TryParse in the
			// reader accepts this form because members such as and, or and eq are lowercase.
			writer.WriteStringValue(value.logic.ToString().ToLowerInvariant());
			writer.WritePropertyName("filters");
			this.Write(writer, value.filters, options);
			writer.WriteEndObject();
		}

		/// <summary>
		/// Items that are neither FilterContainer nor FilterDescription are skipped. value and each
		/// container's filters must be non-null for the foreach.
		/// </summary>
		public override void Write(Utf8JsonWriter writer, List<IFilterNode> value, JsonSerializerOptions options)
		{
			writer.WriteStartArray();
			foreach (var item in value)
			{
				if (item is FilterContainer filterContainer)
				{
					WriteFilterContainer(writer, filterContainer, options);
				}
				else if (item is FilterDescription filterDescription)
				{
					WriteFilterDescription(writer, filterDescription, options);
				}
			}
			writer.WriteEndArray();
		}
	}
}
