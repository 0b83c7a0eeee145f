using Obrovio.CMS.Pages;

namespace Obrovio.CMS.WebApi.Model
{
	/// <summary>
	/// Describes a site map entry: an id, optional parent id and order for placement, a path and
	/// link, display texts, keywords and a nullable visibility flag.
	/// </summary>
	public class SiteMapItemModel
	{
		public int Id { get; set; }

		public int? ParentItemId { get; set; }

		public int Order { get; set; }

		public string Path { get; set; }

		public string Link { get; set; }

		public string Name { get; set; }

		public string Baner { get; set; }

		public string Headline { get; set; }

		public string Text { get; set; }

		public string Keywords { get; set; }

		public bool? IsVisible { get; set; }
	}
}
