namespace Obrovio.CMS.SiteMaps
{
	/// <summary>
	/// One place where a site map is used: a tree item's control value in one language, as a row of
	/// cms.SiteMap_FindUsage gives it.
	/// </summary>
	internal class Usage
	{
		internal Usage(int treeItemControlId, int treeItemId, string path, string title, string langShortName, int languageId, string controlId, string value)
		{
			TreeItemControlId = treeItemControlId;
			TreeItemId = treeItemId;
			Path = path;
			Title = title;
			LangShortName = langShortName;
			LanguageId = languageId;
			ControlId = controlId;
			Value = value;
		}

		public int TreeItemControlId { get; private set; }

		public int TreeItemId { get; private set; }

		public string Path { get; private set; }

		public string Title { get; private set; }

		public string LangShortName { get; private set; }

		public int LanguageId { get; private set; }

		public string ControlId { get; private set; }

		public string Value { get; private set; }
	}
}
