using System;
using System.Collections.Generic;

using Obrovio.CMS.Enums;
using Obrovio.Common;
using Obrovio.Common.Security;
using Obrovio.Common.Security.ACLs;



namespace Obrovio.CMS.SiteMaps {

    /// <summary>
    /// SiteMap tree object
    /// </summary>
    public class SiteMap {

		#region Fields
		private List<ItemRow> items;
		#endregion



		#region Public properties (Readonly methods)

		/// <summary>
		/// The ID of the Sitemap "SiteMaps"."ID"
		/// </summary>
		public virtual int SiteMapId { get; internal set; }

        /// <summary>
        /// The SiteMap name used in the back-office management system
        /// </summary>
        public virtual string Name { get; set; }

		/// <summary>
		/// The SiteMap description used in the back-office management system
		/// </summary>
		public virtual string Description { get; set; }

	    /// <summary>
	    /// Sitemap type "SiteMaps"."Type"
	    /// </summary>
	    public virtual SiteMapType SiteMapType { get; internal set; }

	    /// <summary>
	    /// Extra settings "SiteMaps"."Options"
	    /// </summary>
	    public virtual XmlCustomOptions Options { get; internal set; }

        /// <summary>
        /// If true the SiteMap items can be only moved and binded but not edited in the back-office system
        /// </summary>
        public virtual bool BlockUserEdit { get; internal set; }

        /// <summary>
        /// If not empty the other SiteMap is binded to this sitemap
        /// "SiteMaps"."BindedID"
        /// </summary>
        public virtual int? BindedId { get; internal set; }

	    /// <summary>
	    /// Global availability for SITE API database methods
	    /// "SiteMaps"."ApiAvailability"
	    /// </summary>
	    public virtual SiteMapAvailability? ApiAvailability { get; internal set; }

        /// <summary>
        /// SiteMap create date "SiteMaps"."DateCreated"
        /// </summary>
        public virtual DateTime Created { get; internal set; }

		/// <summary>
		/// SiteMap modify date "SiteMaps"."DateModified"
		/// </summary>
		public virtual DateTime Modified { get; internal set; }

	    /// <summary>
	    /// The version ID of the SiteMap from "SiteMaps"."ID"
	    /// </summary>
	    public virtual int SiteMapHistoryId { get; internal set; }

		/// <summary>
		/// SiteMap version create date
		/// </summary>
		public virtual DateTime HistoryCreated
		{
			get { return this.historyCreated; }
		}
		private readonly DateTime historyCreated;

		/// <summary>
		/// User login acount ID "Accounts"."ID"
		/// </summary>
		public virtual int UserId
		{
			get { return this.userId; }
		}
		private readonly int userId;

		/// <summary>
		/// Users display name
		/// </summary>
		public virtual string Login
		{
			get { return this.login; }
		}
		private readonly string login;

		/// <summary>
		/// Clients IP address "SiteMaps"."ClientIP"
		/// </summary>
		public virtual int ClientIp
		{
			get { return this.clientIp; }
		}
		private readonly int clientIp;

		/// <summary>
		/// Get the last published version ID from  "SiteMaps"."SiteMapHistory_ID"
		///	May be not the current one
		/// </summary>
		public virtual int PublishedSiteMapHistoryId { get; internal set; }

		#endregion



		/// <summary>
		/// Options are parsed from their XML string, and a null apiAvailability byte leaves
		/// ApiAvailability null.
		/// </summary>
		internal SiteMap(int siteMapId, string name, string description, SiteMapType siteMapType, string options, bool blockUserEdit, int? bindedId, byte? apiAvailability, DateTime created, DateTime modified, int siteMapHistoryId, DateTime historyCreated, int userId, string login, int clientIp, int publishedSiteMapHistoryId)
		{
			this.SiteMapId = siteMapId;
			this.Name = name;
			this.Description = description;
			this.SiteMapType = siteMapType;
			this.Options = XmlCustomOptions.Deserialize(options);
			this.BlockUserEdit = blockUserEdit;
			this.BindedId = bindedId;
			this.ApiAvailability = (apiAvailability != null) ? (SiteMapAvailability?)apiAvailability.Value : null;
			this.Created = created;
			this.Modified = modified;
		    this.SiteMapHistoryId = siteMapHistoryId;
			this.historyCreated = historyCreated;
			this.userId = userId;
			this.login = login;
			this.clientIp = clientIp;
			this.PublishedSiteMapHistoryId = publishedSiteMapHistoryId;
		}
		/// <summary>
		/// Create new (not saved) SiteMap
		/// </summary>
		/// <param name="name"></param>
		/// <param name="description"></param>
		/// <param name="siteMapType"></param>
		public SiteMap(string name, string description, SiteMapType siteMapType, byte? apiAvailability = null)
		{
			// Id 0 marks a site map that has not been saved yet. History, user and published
			// version fields stay at their defaults.
			this.SiteMapId = 0;
			this.Name = name;
			this.Description = description;
			this.SiteMapType = siteMapType;
			this.Options = new XmlCustomOptions();
			this.BlockUserEdit = false;
			this.BindedId = null;
			this.ApiAvailability = (apiAvailability != null) ? (SiteMapAvailability?)apiAvailability.Value : null;
			this.Created = DateTime.Now;
			this.Modified = DateTime.Now;
		}
		/// <summary>
		/// !!! Protected for NHibernate
		/// </summary>
		protected SiteMap()
		{
		}
		/// <summary>
		/// List of all SiteMap items
		/// </summary>
		public List<ItemRow> Items
		{
			get
			{
				// Loading is left to SiteMapsManager, which must assign the list through the
				// setter. If it leaves it null, this getter returns null and asks again on the
				// next read.
				if (this.items == null)
					SiteMapsManager.Instance.GetSiteMapItems(this, null);

				return this.items;
			}
			set
			{
				this.items = value;
			}
		}

	    /// <summary>
        /// Original items version
        /// </summary>
		internal virtual SiteMapNodesList OryginalItems { get; set; }


		#region Public methods
		/// <summary>
        /// Reload item list
        /// </summary>
        public void RefreshItems()
        {
            // Reloads even when items are already cached, replacing what callers see through
            // Items.
            SiteMapsManager.Instance.GetSiteMapItems(this, null);
        }

		public ACLEntry GetACLEntry()
		{
			var mu = ApplicationContext.Current.MembershipProvider.GetUser();
			return GetACLEntry(mu);
		}
		public ACLEntry GetACLEntry(MembershipUser mu)
		{
			ACLEntry ace;
			// An anonymous user is checked as role id 0. When no entry matches the roles, the
			// manager's default entry applies.
			if(ApplicationContext.Current.ACLManager.GetACLEntry((byte)Security.CmsObjectType.SiteMap, this.SiteMapId, (byte)ApplicationContext.Current.MembershipProvider.ApplicationID, (mu == null) ? new int[] { 0 } : mu.RoleIDs, out ace))
				return ace;
			else
				return SiteMapsManager.Instance.GetDefaultACLEntry(mu);
		}
		#endregion
	}
}
