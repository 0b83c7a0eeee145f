/*
 * One filter condition, with room for a nested pair joined by nestedLogic; every value is a
 * string.
 */
namespace Evvitor.API.ViewModels
{
    public class FlattenedFilter
    {
        public int Id { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword operator serve as the property name.
        /// </summary>
        public string @operator { get; set; }
        public string field { get; set; }
        public string value { get; set; }
        public string nestedLogic { get; set; }
        public string nestedOperator1 { get; set; }
        public string nestedField1 { get; set; }
        public string nestedValue1 { get; set; }
        public string nestedOperator2 { get; set; }
        public string nestedField2 { get; set; }
        public string nestedValue2 { get; set; }
    }
}
