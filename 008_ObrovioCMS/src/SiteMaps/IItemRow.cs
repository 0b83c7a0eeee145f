using System;

namespace Obrovio.CMS.SiteMaps
{
	/// <summary>
	/// In order to simplify the code, this interface is implemented by all ItemRows
	/// of Obrovio.CMS.SiteMaps like: BannerItemRow, CategoryItemRow, SiteMapItemRow
	/// </summary>
	public interface IItemRow
	{
		/// <summary>
		/// [system.ID] [int] (4) NOT NULL,
		/// </summary>
		int ItemId { get; set; }

		/// <summary>
		/// [system.SiteMaps.ID] [int] (4) NOT NULL,
		/// </summary>
		int SiteMapId { get; set; }

		/// <summary>
		/// [SiteMap.History.ID] [int] (4) NOT NULL,
		/// </summary>
		int SiteMapHistoryId { get; set; }

		/// <summary>
		/// [Path] [varchar] (250) NULL,
		/// </summary>
		string Path { get; set; }

		/// <summary>
		/// [system.ParentItemID] [int] (4) NULL,
		/// </summary>
		int? ParentItemId { get; set; }

		/// <summary>
		/// [Order] [smallint] (2) NOT NULL,
		/// </summary>
		int Order { get; set; }

		/// <summary>
		/// [ValidFrom] [datetime] (8) NULL,
		/// </summary>
		DateTime? ValidFrom { get; set; }

		/// <summary>
		/// [ValidTo] [datetime] (8) NULL,
		/// </summary>
		DateTime? ValidTo { get; set; }
	}
}
