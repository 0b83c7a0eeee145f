using System;

namespace Obrovio.CMS.Templates
{
	/// <summary>
	/// Type of an item to whole template controls tree can be dropped
	/// </summary>
	[Serializable]
	public enum TemplateItemType
	{
		/// <summary>
		/// Any item in treeview - default
		/// </summary>
		Any = 0,

		/// <summary>
		/// Folder only
		/// </summary>
		Folder = 1,

		/// <summary>
		/// Page only
		/// </summary>
		Page = 2,
	}
}
