/*
 * Builds the sitemap as a typed ADO.NET DataSet. When it is written as XML, the set's name and
 * namespace become the root element and its XML namespace, and each row of its single table
 * becomes one url element.
 */
using System;
using System.Data;

namespace Obrovio.CMS.SiteMaps.Org
{
	/// <summary>
	/// The sitemaps.org data set (schema http://www.sitemaps.org/schemas/sitemap/0.9) that
	/// XMLSiteMapBase fills and serializes: one "url" table of loc, lastmod, changefreq, priority.
	/// </summary>
	public class urlset : DataSet
	{
		public urlset()
		{
			DataSetName = "urlset";
			Namespace = "http://www.sitemaps.org/schemas/sitemap/0.9";
			url = new urlDataTable();
			Tables.Add(url);
		}

		public urlDataTable url { get; private set; }

		public class urlDataTable : DataTable
		{
			public urlDataTable() : base("url")
			{
				// AddurlRow fills ItemArray by position, so this column order must match its
				// argument order.
				Columns.Add("loc", typeof(Uri));
				Columns.Add("lastmod", typeof(DateTime));
				Columns.Add("changefreq", typeof(string));
				Columns.Add("priority", typeof(decimal));
			}

			public urlRow this[int index]
			{
				get { return (urlRow)Rows[index]; }
			}

			public urlRow AddurlRow(Uri loc, DateTime lastmod, string changefreq, decimal priority)
			{
				var row = (urlRow)NewRow();
				row.ItemArray = new object[] { loc, lastmod, changefreq, priority };
				Rows.Add(row);
				return row;
			}

			protected override Type GetRowType()
			{
				return typeof(urlRow);
			}

			/// <summary>
			/// Together with GetRowType, this makes NewRow create a urlRow, so the casts in the
			/// indexer and AddurlRow hold.
			/// </summary>
			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new urlRow(builder);
			}
		}

		public class urlRow : DataRow
		{
			internal urlRow(DataRowBuilder builder) : base(builder)
			{
			}

			public void SetpriorityNull()
			{
				// The cell becomes DBNull, so XML output leaves out this row's priority element.
				this["priority"] = DBNull.Value;
			}
		}
	}
}
