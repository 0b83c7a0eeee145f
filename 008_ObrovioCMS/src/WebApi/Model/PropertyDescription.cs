/*
 * Holds a property's name, type and value, all as strings.
 */
namespace Obrovio.CMS.WebApi.Model
{
	public class PropertyDescription
	{
		public string Name { get; set; }

		public string Type { get; set; }

		public string Value { get; set; }
	}
}
