using System;
using System.Collections.Generic;



namespace Obrovio.CMS.SiteMaps {

    /// <summary>
    /// Arguments describing how sitemap was changed
    /// </summary>
    public class SiteMapRefreshEventArgs : EventArgs {
        
        /// <summary>
        /// Ids of the items that were reloaded; starts empty and never null.
        /// </summary>
        public List<int> RefreshedSiteMapItems { get; private set; }

		internal SiteMapRefreshEventArgs()
		{
			this.RefreshedSiteMapItems = new List<int>();
		}
	}
}
