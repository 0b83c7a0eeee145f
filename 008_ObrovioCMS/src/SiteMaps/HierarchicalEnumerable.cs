/*
 * Tree walking contract: enumerate items, wrap each one through GetHierarchyData, then move down
 * with GetChildren or up with GetParent.
 */
using System.Collections;
using System.Collections.Generic;

namespace Obrovio.CMS.SiteMaps
{
	public interface IHierarchicalEnumerable : IEnumerable
	{
		IHierarchyData GetHierarchyData(object enumeratedItem);
	}

	public interface IHierarchyData
	{
		bool HasChildren { get; }
		string Path { get; }
		object Item { get; }
		string Type { get; }

		IHierarchicalEnumerable GetChildren();

		IHierarchyData GetParent();
	}
}
