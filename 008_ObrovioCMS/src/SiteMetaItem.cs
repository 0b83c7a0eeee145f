/*
 * Holds one name/value entry tied to a site, with an order position. The public constructor makes
 * up a non-positive ID, while the internal one takes an ID that is passed in.
 */
using System;


namespace Obrovio.CMS
{
	public class SiteMetaItem
	{

		static Random rnd = new Random();

		public SiteMetaItem(short? siteId, short order, string metaName, string metaValue)
		{
			// Negates a random value from 0 to 32766, so the ID falls between -32766 and 0; for
			// example, Next returning 5 gives -5.
			this.metaId = Convert.ToInt16(-1 * Convert.ToInt16(rnd.Next(System.Int16.MaxValue))); ;
			this.siteId = siteId;
			this.order = order;
			this.metaName = metaName;
			this.metaValue = metaValue;
		}


		internal SiteMetaItem(short metaId, short? siteId, short order, string metaName, string metaValue)
		{
			this.metaId = metaId;
			this.siteId = siteId;
			this.order = order;
			this.metaName = metaName;
			this.metaValue = metaValue;
		}

		private short metaId;
		private short? siteId;
		private short order;
		private string metaName;
		private string metaValue;

		public short MetaId
		{
			get { return metaId; }
			set { metaId = value; }
		}
		public short? SiteId
		{
			get { return siteId; }
			set { siteId = value; }
		}
		public short Order
		{
			get { return order; }
			set { order = value; }
		}
		public string MetaName
		{
			get { return metaName; }
			set { metaName = value; }
		}
		public string MetaValue
		{
			get { return metaValue; }
			set { metaValue = value; }
		}

		public override string ToString()
		{
			// A null name or value prints as empty, e.g. "author = ".
			return String.Format("{0} = {1}", metaName ?? String.Empty, metaValue ?? String.Empty);
		}

	}
}
