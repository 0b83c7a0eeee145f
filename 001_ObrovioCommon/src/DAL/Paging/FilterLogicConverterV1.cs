/*
 * Newtonsoft.Json converter that reads FilterLogic from a string token by enum name and throws
 * ArgumentOutOfRangeException on an unknown name. Other single-token values, such as a number or
 * null, read as and.
 */
using System;
using Newtonsoft.Json;
using Obrovio.Common.Enums;

namespace Obrovio.Common.DAL.Paging
{
    internal class FilterLogicConverterV1 : JsonConverter<FilterLogic>
    {
        public override void WriteJson(JsonWriter writer, FilterLogic value, JsonSerializer serializer)
        {
			writer.WriteRawValue(value.ToString());
		}

		public override FilterLogic ReadJson(JsonReader reader, Type objectType, FilterLogic existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
			if (reader.TokenType == JsonToken.String)
			{
				string text = reader.Value?.ToString();
				if (Enum.TryParse(text, out FilterLogic filterLogic)) return filterLogic;
				throw new ArgumentOutOfRangeException(nameof(FilterLogic), "Value: " + text);
			}
			else
                return FilterLogic.and;        
        }

		public override bool CanRead
		{
			get { return true; }
		}

		/// <summary>
		/// Returning false keeps Newtonsoft from calling WriteJson, so writing FilterLogic is left
		/// to the serializer's own handling.
		/// </summary>
		public override bool CanWrite
		{
			get { return false; }
		}
	}
}
