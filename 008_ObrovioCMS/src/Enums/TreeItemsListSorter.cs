/*
 * Serializable sort keys for tree item lists; zero leaves the list unsorted.
 */
using System;

namespace Obrovio.CMS.Enums
{
	[Serializable]
	public enum TreeItemsListSorter : byte
	{
		NoSorting = 0,
		DateCreation = 1,
		DateModification = 2,
		Title = 3,
		Path = 4,
		FullPath = 5,
		ByField = 6,
	}
}
