namespace Obrovio.CMS.Pages.TreeItems
{
	/// <summary>
	/// Per-language meta data of a tree item.
	/// </summary>
	public class TreeItemMeta
	{
		/// <summary> Representation of Item network location </summary>
		public string Path { get; set; }
		/// <summary> Item Title </summary>
		public string Title
		{
			get { return this.title; }
			set { this.title = value; }
		}
		private string title;
		/// <summary> Item Description </summary>
		public string Description
		{
			get { return this.description; }
			set { this.description = value; }
		}
		private string description;
		/// <summary> Item Keywords </summary>
		public string Keywords
		{
			get { return this.keywords; }
			set { this.keywords = value; }
		}
		private string keywords;
		/// <summary> Item meta data </summary>
		public string Meta { get { return this.meta; } }
		private string meta;

		/// <summary> Language ID </summary>
		public int LanguageID { get; set; }

		/// <summary> Data record status </summary>
		public bool Enabled { get; set; }

		/// <summary>
		/// The owner argument is accepted but not stored.
		/// </summary>
		internal TreeItemMeta(TreeItem owner)
		{
		}
	}
}
