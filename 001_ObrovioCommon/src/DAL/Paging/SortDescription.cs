using System;
using System.Text.Json.Serialization;
using System.Reflection;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Text;

namespace Obrovio.Common.DAL.Paging
{
    /// <summary>
    /// An object that specifies a sort field and direction in a view query.
    /// </summary>
    public class SortDescription: ICloneable
    {
        /// <summary>
        /// Name of the field or object to sort by.
        /// </summary>
        public string field { get; set; }

        /// <summary>
        /// Sort direction, ascending or descending.
        /// </summary>
        [JsonConverter(typeof(SortOrderConverter))]
        public SortOrder dir { get; set; }

        /// <summary>
        /// Returns the name of the linked SQL field this object is sorting by. "Field" represents a .NET class property.
        /// </summary>
        /// <param name="modelType"></param>
        /// <returns></returns>
        public string GetSqlFieldName(Type modelType)
        {
            // Without a model type the field name is returned unchanged, so callers may pass null
            // to sort by a raw column name.
            if (modelType != null)
            {
                PropertyInfo field = modelType.GetProperty(this.field);
                if (field != null)
                {
                    // Only an exact ColumnAttribute counts; a subclass of it is ignored. With no
                    // such attribute the property name itself is used.
                    ColumnAttribute column = field.GetCustomAttributes(true).FirstOrDefault(ca => ca.GetType() == typeof(ColumnAttribute)) as ColumnAttribute;
                    if (column != null && !String.IsNullOrEmpty(column.Name))
                        return column.Name;
                }
                else
                    return String.Empty;
            }
            // An unknown property on the model yields an empty string instead of the field name,
            // so callers must treat empty as "cannot sort".
            return this.field;
        }

        public override string ToString()
        {
            // Produces an ORDER BY fragment such as "Name DESC".
            return field + " " + dir.ToString().ToUpper();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public SortDescription Clone()
        {
            return new SortDescription()
            {
                field = field,
                dir = dir
            };
        }
    }

    /// <summary>
    /// Accepts direction strings in any leading-letter case, e.g. "desc" becomes "Desc" before
    /// parsing. Non-string tokens fall back to Asc.
    /// </summary>
    internal class SortOrderConverter : JsonConverter<SortOrder>
    {
        public override SortOrder Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
        {
            if (reader.TokenType == System.Text.Json.JsonTokenType.String)
            {
                string str = reader.GetString();
                // Only the first letter is upper-cased, so "DESC" becomes "DESC" and still parses
                // only if Enum.TryParse matches it exactly.
                if (!String.IsNullOrEmpty(str) && str.Length > 1)
                    str = str.Left(1).ToUpper() + str.Substring(1);
                if (Enum.TryParse<SortOrder>(str, out SortOrder v))
                    return v;
                else
                    throw new ArgumentOutOfRangeException("SortOrder", "Value: " + str);
            }
            return SortOrder.Asc;
        }

        public override void Write(System.Text.Json.Utf8JsonWriter writer, SortOrder value, System.Text.Json.JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString());
        }
    }
}
