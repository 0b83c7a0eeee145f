/*
 * Newtonsoft.Json version of the filter list conversion. ReadJson hands a JSON array to GetArray,
 * which calls GetIFilterObject for each object, and a nested filters array recurses back into
 * GetArray on the same reader. Objects with a logic property become FilterContainer nodes and
 * others become FilterDescription leaves. WriteJson emits the list as an array, and
 * WriteFilterContainer calls WriteJson for the children.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obrovio.Common.Enums;

namespace Obrovio.Common.DAL.Paging
{
    internal class FiltersListConverterV1 : JsonConverter<List<IFilterNode>>
    {
        /// <summary>
        /// The node is built only when EndObject is reached, so properties may appear in any order,
        /// and operator defaults to eq when missing.
        /// </summary>
        private IFilterNode GetIFilterObject(ref JsonReader reader)
        {
            IFilterNode result = null;
            List<IFilterNode> filters = null;
            FilterLogic? logic = null;
            FilterOperator @operator = FilterOperator.eq;
            string field = null;
            object value = null;
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.EndObject)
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
                // This loop stays on the property name, and each branch advances the reader
                // itself: Read for filters and value, and ReadAsString for logic, operator and
                // field.
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    var propertyName = reader.Value.ToString();
                    if (string.IsNullOrEmpty(propertyName))
                    {
                        throw new JsonException("Property is null");
                    }
                    if (propertyName == "filters")
                    {
                        // Steps onto the filters value. Only an array is read, and GetArray
                        // returns with the reader on its EndArray.
                        if (!reader.Read())
                        {
                            throw new JsonException("Value is null");
                        }
                        if (reader.TokenType == JsonToken.StartArray)
                        {
                            filters = GetArray(ref reader);
                        }
                    }
                    if (propertyName == "logic")
                    {
                        // ReadAsString advances to the value. A null or unknown name fails
                        // TryParse and throws ArgumentOutOfRangeException.
                        var logicVal = reader.ReadAsString();
                        if (Enum.TryParse(logicVal, out FilterLogic logicresult))
                            logic = logicresult;
						else
                            throw new ArgumentOutOfRangeException(nameof(FilterLogic), "Value: " + logicVal);
					}
                    if (propertyName == "operator")
                    {
                        var operatorVal = reader.ReadAsString();
                        if (!Enum.TryParse(operatorVal, out @operator))
                            throw new ArgumentOutOfRangeException(nameof(FilterOperator), "Value: " + operatorVal);
					}
                    if (propertyName == "field")
                    {
                        field = reader.ReadAsString();
                    }
                    // value keeps whatever object the reader produced. So a JSON integer arrives
                    // as the reader's integer type, such as long, rather than as a decimal.
                    if (propertyName == "value")
                    {
                        reader.Read();
                        switch (reader.TokenType)
                        {
                            case JsonToken.Integer:
                            case JsonToken.Float:
                                value = reader.Value; break;
                            case JsonToken.Boolean:
                                value = reader.Value; break;
                            case JsonToken.Null:
                                value = null; break;
                            // Strings and other tokens also keep reader.Value. With date parsing
                            // on, a date-like string arrives as a Date token and is stored as a
                            // DateTime.
                            default:
                                value = reader.Value; break;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Reads until EndArray and turns each StartObject into a node. Tokens between objects are
        /// passed over.
        /// </summary>
        private List<IFilterNode> GetArray(ref JsonReader reader)
        {
            List<IFilterNode> nodes = new List<IFilterNode>();
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.EndArray)
                {
                    break;
                }
                if (reader.TokenType == JsonToken.StartObject)
                {
                    nodes.Add(GetIFilterObject(ref reader));
                }
            }
            return nodes;
        }
        /// <summary>
        /// Returns null unless the reader is on StartArray. existingValue is not merged.
        /// </summary>
        public override List<IFilterNode> ReadJson(JsonReader reader, Type objectType, List<IFilterNode> existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            List<IFilterNode> result = null;
            if (reader.TokenType == JsonToken.StartArray)
            {
                result = GetArray(ref reader);
            }

            return result;
        }

        /// <summary>
        /// Writes field, the lowercased operator and value. value is written by runtime type in the
        /// order null, bool, string, numeric, Guid, DateTime, then raw ToStringSafe text.
        /// </summary>
        private void WriteFilterDescription(JsonWriter writer, FilterDescription filterDescription)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("field");
            // WriteValue quotes and escapes the text, so field, operator, logic and string values
            // are emitted as JSON strings.
            writer.WriteValue(filterDescription.field);

            writer.WritePropertyName("operator");
            writer.WriteValue(filterDescription.@operator.ToString().ToLowerInvariant());

            writer.WritePropertyName("value");
            if (filterDescription.value == null)
            {
                writer.WriteNull();
            }
            else if (filterDescription.value is bool)
            {
                bool val = (bool)filterDescription.value;
                writer.WriteValue(val);
            }
            else if (filterDescription.value is string)
            {
                writer.WriteValue((string)filterDescription.value);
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
                        case TypeCode.UInt64: writer.WriteValue(Convert.ToInt64(filterDescription.value)); v = true; break;
                        case TypeCode.Single:
                        case TypeCode.Double:
                        case TypeCode.Decimal: writer.WriteValue(Convert.ToDecimal(filterDescription.value)); v = true; break;
                    }
                }
                // With no matching type code, the text decides. 42 parses as long and decimal with
                // equal values and is written as long 42. 4.5 parses only as decimal and is
                // written as 4.5. Text that parses as neither leaves dec and convdec2 at 0, so 0
                // is written.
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
                        writer.WriteValue(lng);
                    }
                    else
                    {
                        writer.WriteValue(dec);
                    }
                }
            }
            else if (filterDescription.value is Guid)
            {
                Guid val = (Guid)filterDescription.value;
                writer.WriteValue(val);
            }
            else if (filterDescription.value is DateTime)
            {
                DateTime val = (DateTime)filterDescription.value;
                writer.WriteValue(val);
            }
            else
            {
                // WriteRawValue inserts the text unquoted and unescaped, so the text must already
                // be a JSON token for the output to parse.
                writer.WriteRawValue(filterDescription.value.ToStringSafe());
            }
            writer.WriteEndObject();
        }

        private void WriteFilterContainer(JsonWriter writer, FilterContainer value)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("logic");
            writer.WriteValue(value.logic.ToString().ToLowerInvariant());
            writer.WritePropertyName("filters");
            // Passing a null serializer works because WriteJson never reads that argument.
            this.WriteJson(writer, value.filters, null);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Items of other IFilterNode types are skipped. value and each container's filters must be
        /// non-null for the foreach.
        /// </summary>
        public override void WriteJson(JsonWriter writer, List<IFilterNode> value, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            foreach (var item in value)
            {
                if (item is FilterContainer filterContainer)
                {
                    WriteFilterContainer(writer, filterContainer);
                }
                else if (item is FilterDescription filterDescription)
                {
                    WriteFilterDescription(writer, filterDescription);
                }
            }
            writer.WriteEndArray();
        }
    }
}
