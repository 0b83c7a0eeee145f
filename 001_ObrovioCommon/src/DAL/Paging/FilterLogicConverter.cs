/*
 * Reads and writes FilterLogic as a JSON string for System.Text.Json. A string token is parsed by
 * enum name, and an unknown name throws ArgumentOutOfRangeException. A number, boolean or null
 * token reads as and, and writing emits the enum name.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Obrovio.Common.Enums;

namespace Obrovio.Common.DAL.Paging
{
	internal class FilterLogicConverter : JsonConverter<FilterLogic>
	{
		public override FilterLogic Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			if (reader.TokenType == JsonTokenType.String)
			{
				string text = reader.GetString();
				if (Enum.TryParse(text, out FilterLogic filterLogic)) return filterLogic;
				throw new ArgumentOutOfRangeException(nameof(FilterLogic), "Value: " + text);
			}
			else
				return FilterLogic.and;
		}

		public override void Write(Utf8JsonWriter writer, FilterLogic value, JsonSerializerOptions options)
		{
			writer.WriteStringValue(value.ToString());
		}
	}
}
