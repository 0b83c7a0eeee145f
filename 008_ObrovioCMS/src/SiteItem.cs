using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;


using Obrovio.Common.Security.ACLs;
using Obrovio.Common.Security;
using Obrovio.Common;

using Obrovio.CMS.Pages;
using static Obrovio.CMS.Settings.Configuration;
using Obrovio.CMS.Enums;
using Obrovio.CMS.Http;


namespace Obrovio.CMS
{
	/// <summary>
	/// Class for Site data
	/// </summary>
	public class SiteItem
	{
		/// <summary>
		/// Null until the site is stored; the parameterless constructor leaves it null, and
		/// GetACLEntryInternal returns no entry while it is null.
		/// </summary>
		private short? siteId;
		private string name;
		private int? baseTreeItemId;
		private int? homePage;
		private int? page403;
		private int? page404;
		private int? page500;
		/// <summary>
		/// Null means "follow the instance setting": the EnableSSL getter then reads
		/// AppSettings.SSLSupport on every call.
		/// </summary>
		internal bool? _enableSSL;
		private SiteItem.SiteLanguageSelection siteLanguageSelectionMethod;
		private int defaultLanguageId;
		private bool enabled;
		private string masterPage;
		private byte[] favIcon;
		private string contentType;

		public DateTime DateModified { get; private set; }
		public DateTime DateCreated { get; private set; }

		/// <summary>
		/// Field initializers run before the constructor body, so the private constructor reads 0
		/// here when it builds the default site.
		/// </summary>
		public short DefaultSiteId = 0;

		/// <summary>
		/// Bindings and metas are copied into new lists, so later changes to the passed sequences
		/// do not reach this site; a null sequence makes ToList throw. IsDefaultSite stays false,
		/// so no default-site page lookups apply.
		/// </summary>
		internal SiteItem(
			short siteId, string name, string path, int? baseTreeItemId, int? homePage, int? page403, int? page404, int? page500
			, bool? enableSsl,SiteItem.SiteLanguageSelection siteLanguageSelectionMethod, int defaultLanguageId, bool enabled
			, string masterPage, string redirect
			, byte[] favIcon, string contentType
			, DateTime dateModified, DateTime dateCreated
			, bool enabledAnalytics
			, string trackingId
			, bool enableDisplayFeatures
			, SiteFeatureMode sitemapMode
			, string siteMapPath
			, string sitemapContent
			, SiteFeatureMode robotsMode
			, bool allowIndexing
			, string robotsContent
			, IEnumerable<SiteBindingItem> bindings,IEnumerable<SiteMetaItem> metas
			)
		{
			this.siteId = siteId;
			this.name = name;
			this.baseTreeItemId = baseTreeItemId;
			this.homePage = homePage;
			this.page403 = page403;
			this.page404 = page404;
			this.page500 = page500;
			this._enableSSL = enableSsl;
			this.siteLanguageSelectionMethod = siteLanguageSelectionMethod;
			this.defaultLanguageId = defaultLanguageId;
			this.enabled = enabled;
			this.masterPage = masterPage;
			this.favIcon = favIcon;
			this.contentType = contentType;
			this.DateModified = dateModified;
			this.DateCreated = dateCreated;
			this.AnalyticsOptions = new SiteAnalyticsOptions
			{
				Enabled = enabledAnalytics
			,
				TrackingId = trackingId
			,
				EnableDisplayFeatures = enableDisplayFeatures
			};
			this.XmlSitemapOptions = new SiteXmlSitemapOptions
			{
				Mode = sitemapMode
			,
				SiteMapPath = siteMapPath
			,
				Content = sitemapContent
			};
			this.RobotsOptions = new SiteRobotsOptions
			{
				Mode = robotsMode
				,
				AllowIndexing = allowIndexing
				,
				Content = robotsContent
				};
			this.Bindings = bindings.ToList();
			this.Metas = metas.ToList();
		}
		/// <summary>
		/// Builds a new, unsaved, non-default site with a null SiteId.
		/// </summary>
		internal SiteItem() : this(false) { }
		private SiteItem(bool createDefault)
		{
			this.Bindings = new List<SiteBindingItem>();
			this.Metas = new List<SiteMetaItem>();

			if (createDefault)
			{
				this.siteId = DefaultSiteId;
				this.name = "Default Site";
				this.IsDefaultSite = true;
			}
			else
			{
				this.siteId = null;
				this.name = String.Empty;
				this.IsDefaultSite = false;
			}

			this.baseTreeItemId = null;
			// Captures the current instance SSL setting once, so this site keeps that value even
			// if the instance setting later changes.
			this._enableSSL = AppSettings.SSLSupport;
			this.siteLanguageSelectionMethod = SiteItem.SiteLanguageSelection.InstanceDefaults;
			this.defaultLanguageId = Singleton<Languages>.Instance.BaseDefaultLanguageId;
			this.enabled = true;
			this.homePage = null;
			this.page403 = null;
			this.page404 = null;
			this.page500 = null;

			this.masterPage = String.Empty;

			this.favIcon = null;
			this.contentType = String.Empty;

			// Both dates are local time; ReadDefaultSiteDefaults overwrites DateModified with a
			// UTC value for the default site.
			this.DateModified = DateTime.Now;
			this.DateCreated = DateTime.Now;

			this.AnalyticsOptions = new SiteAnalyticsOptions
			{
				Enabled = false
			};

			this.XmlSitemapOptions = new SiteXmlSitemapOptions()
			{
				Mode = SiteFeatureMode.Auto
			};

			this.RobotsOptions = new SiteRobotsOptions()
			{
				Mode = SiteFeatureMode.Auto
				,
				AllowIndexing = true
			};

		}

		/// <summary>
		/// Creates an empty SiteItem for the DefaultSite
		/// </summary>
		/// <returns></returns>
		internal static SiteItem CreateDefaultInstance()
		{
			return new SiteItem(true);
		}

		/// <summary>
		/// Does nothing unless this is the default site. Each call appends both bindings again, so
		/// repeated calls on one instance leave duplicate bindings.
		/// </summary>
		internal void ReadDefaultSiteDefaults(
			IHttpContext httpContext
			)
		{
			if (this.IsDefaultSite)
			{
				this.Bindings.Add(new SiteBindingItem(this.SiteId, 0, AppSettings.WebPath, true, true, RedirectMode.Disabled, String.Empty, RedirectType.Redirect, false));
				// The "*" binding is the last fallback tried by GetBindingForHost, so any host not
				// bound elsewhere reaches this site.
				this.Bindings.Add(new SiteBindingItem(this.SiteId, 1, "*", true, false, RedirectMode.RedirectToDefault, String.Empty, RedirectType.Redirect, false));

				// Each page ID is replaced only when the configured path matches a page, so an
				// unmatched path leaves the field as it was.
				TreeItem hip = Singleton<PagesManager>.Instance.MatchByPathInternal(AppSettings.PageDefault, httpContext);
				if (hip != null) this.homePage = hip.TreeItemId;

				TreeItem p403 = Singleton<PagesManager>.Instance.MatchByPathInternal(AppSettings.Page403, httpContext);
				if (p403 != null) this.page403 = p403.TreeItemId;

				TreeItem p404 = Singleton<PagesManager>.Instance.MatchByPathInternal(AppSettings.Page404, httpContext);
				if (p404 != null) this.page404 = p404.TreeItemId;

				TreeItem p500 = Singleton<PagesManager>.Instance.MatchByPathInternal(AppSettings.Page500, httpContext);
				if (p500 != null) this.page500 = p500.TreeItemId;


				Assembly asm = Assembly.GetExecutingAssembly();
				// GetManifestResourceStream returns null when the resource name does not match,
				// and the next line then throws NullReferenceException.
				Stream str = asm.GetManifestResourceStream("Obrovio.CMS.Data.Icons.favicon.ico");
				this.favIcon = new byte[str.Length];
				str.Read(this.favIcon, 0, (int)str.Length);
				str.Dispose();
				str = null;
				this.contentType = "image/x-icon";

				// Ties the default site's modified date to the assembly file's write time, so it
				// changes when the assembly is redeployed.
				this.DateModified = AssemblyModifiedDate.ToUniversalTime();
			}
		}

		/// <summary>
		/// Gets the ACLEntry for the current user
		/// </summary>
		public ACLEntry GetACLEntry()
		{
			// A null user is handled by the overload as a guest.
			MembershipUser mu = ApplicationContext.Current.MembershipProvider.GetUser();

			return this.GetACLEntry(mu);
		}
		private ACLEntry GetACLEntryInternal(int[] roles)
		{
			ACLEntry ae;

			// An unsaved site (null SiteId) never gets a site-level entry and falls through to the
			// default page entry.
			if (this.SiteId != null && ApplicationContext.Current.ACLManager.GetACLEntry((byte)Security.CmsObjectType.Site, (int)this.SiteId, (byte)ApplicationContext.Current.MembershipProvider.ApplicationID, roles, out ae))
				return ae;
			else
				return null;
		}

		/// <summary>
		/// Gets the ACLEntry for a user
		/// </summary>
		/// <param name="mu">User to get roles for</param>
		public ACLEntry GetACLEntry(MembershipUser mu)
		{

			ACLEntry acle;
			int[] roles;

			if (mu != null)
			{
				roles = mu.RoleIDs;
			}
			else
				roles = new int[1]; // Guest

			acle = this.GetACLEntryInternal(roles);

			// Only when no site-level entry exists is the PagesManager default entry used.
			if (acle != null) return acle;

			//Check Default Page
			return Singleton<PagesManager>.Instance.GetDefaultACLEntry(mu);

		}

		/// <summary>
		/// Returns false if the site is already open, without checking rights again; otherwise
		/// opens it only when the current user can write. Setters gated on isUnLocked silently
		/// ignore values while closed.
		/// </summary>
		public bool Open()
		{
			if (!isUnLocked && GetACLEntry().CanWrite)
			{
				isUnLocked = true;
				return true;
			}

			return false;
		}

		public void Close()
		{
			isUnLocked = false;
		}

		/// <summary>
		/// Gets the ID of this Site
		/// </summary>
		public short? SiteId
		{
			get
			{
				return siteId;
			}
			// Not gated by isUnLocked, unlike the public setters.
			internal set
			{
				siteId = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of this Site
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
			// Ignored without error unless Open succeeded first.
			set
			{
				if (isUnLocked)
					name = value;
			}
		}

		/// <summary>
		/// Gets or sets the method by which Obrovio will select the language for the <see cref="Page"/> that matches the request
		/// </summary>
		public SiteLanguageSelection SiteLanguageSelectionMethod
		{
			get
			{
				return siteLanguageSelectionMethod;
			}
			set
			{
				if (isUnLocked)
					siteLanguageSelectionMethod = value;
			}
		}

		/// <summary>
		/// Gets or sets whether or not this Site is enabled (not hidden from browsers)
		/// </summary>
		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				if (isUnLocked)
					enabled = value;
			}
		}

		public bool EnableSSL
		{
			get
			{
				if (_enableSSL != null)
					return (bool)_enableSSL;
				else
					return AppSettings.SSLSupport;
			}
			set
			{
				if (isUnLocked)
					_enableSSL = value;
			}
		}

		/// <summary>
		/// Gets whether or not this site was created automatically
		/// </summary>
		/// <remarks>
		/// The default site cannot be deleted
		/// </remarks>
		public bool IsDefaultSite
		{
			// Set only by the private constructor; true only for CreateDefaultInstance.
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the path to the .master file for this site
		/// </summary>
		/// <value>.master based path, including the base theme folder</value>
		public string MasterPage
		{
			get
			{
				return masterPage;
			}
			set
			{
				if (isUnLocked) masterPage = value;
			}
		}

		/// <summary>
		/// Gets whether or not the Master Page option is active
		/// </summary>
		public bool MasterPageEnabled
		{
			get
			{
				// A null or empty path turns the master page option off.
				return (!String.IsNullOrEmpty(masterPage));
			}
		}

		/// <summary>
		/// Gets whether or not this Site has an icon embedded in the database to user as a favorite icon
		/// </summary>
		public bool HasIcon
		{
			get
			{
				// An empty array counts as no icon.
				return (favIcon != null && favIcon.Length > 0);
			}
		}

		/// <summary>
		/// Gets the embedded icon's bytes
		/// </summary>
		public byte[] FavIcon
		{
			get
			{
				return favIcon;
			}
			set
			{
				if (isUnLocked)
					favIcon = value;
			}
		}

		/// <summary>
		/// Gets the embedded icon's MIME content type
		/// </summary>
		public string FavIconContentType
		{
			get
			{
				return contentType;
			}
			set
			{
				if (isUnLocked)
					contentType = value;
			}
		}

		/// <summary>
		/// Gets the ID for this site's "500-Internal Server Error" <see cref="Page"/> 
		/// </summary>
		public int? GetPage500Id(IHttpContext httpContext)
		{
			// For the default site, a live match of the configured path wins over the stored ID;
			// the stored ID is used only when that path matches no page. The same rule applies to
			// the 404, 403 and home page getters.
			if (this.IsDefaultSite)
			{
				TreeItem pg = Singleton<PagesManager>.Instance.MatchByPathInternal(AppSettings.Page500, httpContext);
				if (pg != null)
					return pg.TreeItemId;
			}
			return page500;
		}
		public void SetPage500Id(int? value)
		{
			if (isUnLocked)
				page500 = value;
		}

		/// <summary>
		/// Gets the ID of this site's "404-File Not Found" <see cref="Page"/>
		/// </summary>
		public int? GetPage404Id(IHttpContext httpContext)
		{
			if (this.IsDefaultSite)
			{
				TreeItem pg = Singleton<PagesManager>.Instance.MatchByPathInternal(AppSettings.Page404, httpContext);
				if (pg != null)
					return pg.TreeItemId;
			}
			return page404;
		}
		public void SetPage404Id(int? value)
		{
			if (isUnLocked)
				page404 = value;
		}

		/// <summary>
		/// Gets the ID of this site's "403-Unauthorized"<see cref="Page"/> 
		/// </summary>
		public int? GetPage403Id(IHttpContext httpContext)
		{
			if (this.IsDefaultSite)
			{
				TreeItem pg = Singleton<PagesManager>.Instance.MatchByPathInternal(AppSettings.Page403, httpContext);
				if (pg != null)
					return pg.TreeItemId;
			}
			return page403;
		}

		public void SetPage403Id(int? value)
		{
			if (isUnLocked)
				page403 = value;
		}

		/// <summary>
		/// Gets the ID of this Site's homepage
		/// </summary>
		public int? GetHomePageId(IHttpContext httpContext)
		{
			if (this.IsDefaultSite)
			{
				TreeItem hp = Singleton<PagesManager>.Instance.MatchByPathInternal(AppSettings.PageDefault, httpContext);
				if (hp != null)
					return hp.TreeItemId;
			}
			return homePage;
		}
		public void SetHomePageId(int? value)
		{
			if (isUnLocked)
				homePage = value;
		}

		/// <summary>
		/// Gets or Sets the ID of the TreeItem that will be used as the Base TreeItem for this Site
		/// </summary>
		public int? BaseTreeItemId
		{
			get
			{
				return baseTreeItemId;
			}
			set
			{
				if (isUnLocked)
					baseTreeItemId = value;
			}
		}

		/// <summary>
		/// Gets or Sets the ID of the Language that will be used by default
		/// </summary>
		public int DefaultLanguageId
		{
			get
			{
				return defaultLanguageId;
			}
			set
			{
				if (isUnLocked)
					defaultLanguageId = value;
			}
		}



		/// <summary>
		/// Gets the site's 500-Internal Server Error page
		/// </summary>
		public TreeItem GetPage500(IHttpContext httpContext)
		{
			// GetPage500Id runs twice here, so the default site does two path lookups per call.
			if (this.GetPage500Id(httpContext) != null)
				return Singleton<PagesManager>.Instance.GetPathItem((int)this.GetPage500Id(httpContext));
			else
				return null;
		}

		/// <summary>
		/// Gets the site's 404-File Not Found page
		/// </summary>
		public TreeItem GetPage404(IHttpContext httpContext)
		{
			if (this.GetPage404Id(httpContext) != null)
				return Singleton<PagesManager>.Instance.GetPathItem((int)this.GetPage404Id(httpContext));
			else
				return null;
		}

		/// <summary>
		/// Gets the site's 403-Unauthorized page
		/// </summary>
		public TreeItem GetPage403(IHttpContext httpContext)
		{
			if (this.GetPage403Id(httpContext) != null)
				return Singleton<PagesManager>.Instance.GetPathItem((int)this.GetPage403Id(httpContext));
			else
				return null;
		}

		/// <summary>
		/// Gets the site's homepage
		/// </summary>
		public TreeItem GetHomePage(IHttpContext httpContext)
		{
			if (this.GetHomePageId(httpContext) != null)
				return Singleton<PagesManager>.Instance.GetPathItem((int)this.GetHomePageId(httpContext));
			else
				return null;
		}

		/// <summary>
		/// Gets the <see cref="Page"/> that serves as the root of this Site. Can be null.
		/// </summary>
		public TreeItem BaseTreeItem
		{
			get
			{
				if (this.BaseTreeItemId != null)
					return Singleton<PagesManager>.Instance.GetPathItem((int)this.BaseTreeItemId);
				else
					return null;
			}
		}

		/// <summary>
		/// Gets the <see cref="Language"/> used by default (if no language is specified) when handling requests.
		/// </summary>
		public Language DefaultLanguage
		{
			get
			{
				return Singleton<Languages>.Instance[this.DefaultLanguageId];
			}
		}

		/// <summary>
		/// Gets the root pages within the context of this Site
		/// </summary>
		public TreeItem[] GetRootItems(IHttpContext httpContext)
		{
			// Without a base item, the whole instance's root pages are used; with one, its
			// children act as the site's roots.
			if (this.BaseTreeItem == null)
				return Singleton<PagesManager>.Instance.GetRootItems(httpContext);
			else
				return this.BaseTreeItem.Items;
		}

		/// <summary>
		/// Gets a collection of the bindings that are associated with a site.
		/// </summary>
		public List<SiteBindingItem> Bindings { get; private set; }

		/// <summary>
		/// Gets a collection of additional information about the Site. Provides extensibility point for extending the Site entity.
		/// </summary>
		public List<SiteMetaItem> Metas { get; private set; }

		/// <summary>
		/// Gets the default binding associated with this site.  Typically the default binding is the binding that does not have a HostHeader specified, thus pointing to the default website.
		/// </summary>
		public SiteBindingItem DefaultBinding
		{
			get
			{
				// Prefers the first binding flagged IsDefault, otherwise the first binding in list
				// order; null when the list is empty.
				SiteBindingItem sbi = this.Bindings.FirstOrDefault(b => b.IsDefault);
				if (sbi == null)
					sbi = this.Bindings.FirstOrDefault();

				return (sbi);
			}
		}

		/// <summary>
		/// Locates and returns the binding for a specific host header.
		/// If an exact match is not found, then a wildcard alternative is tried.
		/// </summary>
		/// <param name="host"></param>
		public SiteBindingItem GetBindingForHost(string host)
		{
			SiteBindingItem sbi = this.Bindings.FirstOrDefault(sb => string.Compare(sb.HostHeader, host, true) == 0);

			// try smart wildcard - where sb.HostHeader = *.mydomain.com and the host = (anything).mydomain.com
			if (sbi == null)
				sbi = this.Bindings.FirstOrDefault(sb => sb.HostHeader.StartsWith("*") && sb.HostHeader.Length > 2 && host.ToLowerInvariant().EndsWith(sb.HostHeader.ToLowerInvariant().Substring(1)));

			// try basic wildcard - where sb.HostHeader = *
			if (sbi == null)
				sbi = this.Bindings.FirstOrDefault(sb => sb.HostHeader == "*");

			return sbi;
		}

		/// <summary>
		/// One flag per instance, shared by every caller holding this object; Open and Close change
		/// it for all of them.
		/// </summary>
		private volatile bool isUnLocked = false;

		/// <summary>
		/// Google Analytics integration settings
		/// </summary>
		public SiteAnalyticsOptions AnalyticsOptions { get; private set; }
		public class SiteAnalyticsOptions
		{

			public bool Enabled
			{
				get;
				set;
			}
			public string TrackingId
			{
				get;
				set;
			}
			public bool EnableDisplayFeatures
			{
				get;
				set;
			}

		}

		/// <summary>
		/// XML Sitemap integration settings
		/// </summary>
		public SiteXmlSitemapOptions XmlSitemapOptions { get; private set; }
		public class SiteXmlSitemapOptions
		{
			public SiteFeatureMode Mode
			{
				get;
				set;
			}
			public string SiteMapPath
			{
				get;
				set;
			}
			public string Content
			{
				get;
				set;
			}

			/// <summary>
			/// Reads the request's current site, not this instance; a null or empty SiteMapPath
			/// yields "Sitemap.ashx".
			/// </summary>
			internal string GetSitemapName(IHttpContext httpContext)
			{
				SiteItem site = Singleton<SitesManager>.Instance.GetCurrentSite(httpContext);
				if (!String.IsNullOrEmpty(site.XmlSitemapOptions.SiteMapPath))
				{
					return site.XmlSitemapOptions.SiteMapPath;
				}
				else
					return "Sitemap.ashx";
			}
			internal string GetSitemapPath(IHttpContext httpContext)
			{
				string urlName = this.GetSitemapName(httpContext);
				// Guarantees a leading slash: "Sitemap.ashx" becomes "/Sitemap.ashx",
				// "/maps/site.xml" is kept.
				if (urlName.StartsWith("/"))
					return urlName;
				else
					return "/" + urlName;

			}

		}



		/// <summary>
		/// Robots integration settings
		/// </summary>
		public SiteRobotsOptions RobotsOptions { get; private set; }
		public class SiteRobotsOptions
		{
			public SiteFeatureMode Mode
			{
				get;
				set;
			}
			public bool AllowIndexing
			{
				get;
				set;
			}
			public string Content
			{
				get;
				set;
			}

			public string GetMetaTagValue()
			{
				// Value for a robots meta tag.
				return AllowIndexing ? "index" : "noindex";
			}

		}


		/// <summary>
		/// Values are powers of two so several methods can be combined in one byte.
		/// </summary>
		[Flags]
		public enum SiteLanguageSelection : byte
		{
			BrowserSettings = 1,
			LastChoice = 2,
			Location = 4,
			URLTyped = 8,
			SiteDefaults = 16,
			InstanceDefaults = 32
		}

		/// <summary>
		/// True when every bit of checkValue is set in value. Example: value 17 (BrowserSettings |
		/// SiteDefaults) and checkValue 16 give 17 &amp; 16 = 16, so true. A checkValue of 0 is
		/// always true.
		/// </summary>
		internal static bool SiteLanguageSelectionEquals(SiteLanguageSelection value, SiteLanguageSelection checkValue)
		{
			return ((value & checkValue) == checkValue);
		}

		/// <summary>
		/// Returns the url of the site, based off of the default binding.
		/// </summary>
		/// <remarks>
		/// Returns [Default Host Header] or an empty string for '*' binding.
		/// </remarks>
		/// <remarks>
		/// Update 6/8/2007 - now returns the actual URL, not the host header
		/// </remarks>
		/// <param name="includeProtocol">Specifies whether to include the http:// or https://</param>
		/// <returns>the url of the site, based off of the default binding.</returns>
		public string GetSiteUrl(bool includeProtocol)
		{
			// Empty when there is no binding, or when the host header is only a scheme.
			string url = string.Empty;
			if (this.DefaultBinding != null)
			{
				url = this.DefaultBinding.CleanHostHeader;
				if (string.Compare(url, "http://", true) == 0 || string.Compare(url, "https://", true) == 0)
					return String.Empty;

				if (url.StartsWith("http://", true, System.Globalization.CultureInfo.InvariantCulture) && !includeProtocol)
					url = url.Substring(7);
				else if (url.StartsWith("https://", true, System.Globalization.CultureInfo.InvariantCulture) && !includeProtocol)
					url = url.Substring(8);
				else if (!url.StartsWith("http://", true, System.Globalization.CultureInfo.InvariantCulture) && !url.StartsWith("https://", true, System.Globalization.CultureInfo.InvariantCulture) && includeProtocol)
					url = "http://" + url;
			}
			return url;
		}

		/// <summary>
		/// Returns the URL of a <see cref="TreeItem"/>
		/// </summary>
		/// <param name="treeItemId">
		/// The ID of the Item to get the URL for
		/// </param>
		/// <param name="languageId">
		/// The ID of the <see cref="Language"/> to use when checking culture-specific sections of the URl (the hostname)
		/// </param>
		/// <returns>
		/// Returns an empty string if the hostheader for this Site cannot be determined
		/// </returns>
		public string GetFullPath(int treeItemId, int languageId, IHttpContext httpContext)
		{
			// Empty string when no tree item has this ID.
			TreeItem tiChild = Singleton<PagesManager>.Instance.GetPathItem(treeItemId);
			if (tiChild != null)
			{
				return GetFullPath(tiChild, languageId, httpContext);
			}
			else
				return String.Empty;
		}

		internal string GetFullPath(int treeItemId, IHttpContext httpContext)
		{
			TreeItem tiChild = Singleton<PagesManager>.Instance.GetPathItem(treeItemId);
			if (tiChild != null)
			{

				// Uses the request's default language if the item has content in it, otherwise the
				// item's first used language. An item with no used languages yields an empty
				// string.
				Language[] langs = tiChild.GetUsedLanguages(false);
				if (langs != null && langs.Length > 0)
				{

					int langId = 0;
					if (langs.Contains(Singleton<Languages>.Instance.GetDefaultLanguage(httpContext)))
						langId = Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext);
					else
						langId = langs[0].LanguageId;
					return GetFullPath(tiChild, langId, httpContext);
				}
			}
			return String.Empty;
		}

		private string GetFullPath(TreeItem treeItem, int languageId, IHttpContext httpContext)
		{
			string path = treeItem.GetFullPath(languageId, httpContext);
			string url = this.GetSiteUrl(true);

			if (this.BaseTreeItem != null)
			{
				string baseUrl = BaseTreeItem.GetFullPath(languageId, httpContext);
				if (!String.IsNullOrWhiteSpace(baseUrl) && path.StartsWith(baseUrl))
					path = path.Substring(baseUrl.Length);
			}

			if (url.EndsWith("/") && path.StartsWith("/"))
				path = path.Substring(1);
			return url + path;
		}

		internal string GetTreeItemPath(TreeItem ti, IHttpContext httpContext)
		{
			// A null item maps to the site root "/".
			if (ti != null)
				return ti.GetFullPath(Singleton<Languages>.Instance.GetDefaultLanguageId(httpContext), httpContext);
			else
				return "/";
		}

		#region Assembly date
		private static string URIToPath(string sURI)
		{
			string strPath = "";
			if (sURI.Length > 8)
			{
				strPath = sURI.Substring(8, sURI.Length - 8);
				strPath = strPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
			}
			return strPath;
		}

		static DateTime? assemblyModifiedDate;
		internal static DateTime AssemblyModifiedDate
		{
			get
			{
				// Computed on first read, then cached for the life of the process.
				// File.GetLastWriteTime returns local time, so callers convert it.
				if (assemblyModifiedDate == null)
				{

					AssemblyName thisVersion = Assembly.GetExecutingAssembly().GetName();
					assemblyModifiedDate = File.GetLastWriteTime(URIToPath(thisVersion.CodeBase));
				}

				return (DateTime)assemblyModifiedDate;
			}
		}

		#endregion

	}
}
