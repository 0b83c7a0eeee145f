/*
 * Builds an XML sitemap by walking the page tree from the root items, recursing into accessible
 * folders and adding one url row for each visible, accessible page. Each row gets the page path
 * joined to the http or https host, its modification date and a weekly change frequency. The site
 * and host binding are looked up once and cached on the instance.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Obrovio.CMS.Pages;
namespace Obrovio.CMS.SiteMaps.Org
{
	public class XMLSiteMapBase
	{
		private const string C_LangId = "langId";

		#region Private Members
		private	int	langId	= 0;

		private const string ChangesFrequency = "weekly";
		private const decimal Priority = 0.5M;

		private SiteItem	si	= null;
		private SiteBindingItem	sbi	= null;

		#endregion
		public int GetLanguageId(Obrovio.CMS.Http.IHttpContext httpContext)
		{
			int languageId;
			if (int.TryParse(httpContext.GetRequestVariable(C_LangId), out languageId))
				return languageId;

			// A langId of 0 means no language was set, so the current site's default language is
			// used; a parseable langId request variable takes precedence over both.
			return (langId == 0 ? Obrovio.Common.Singleton<SitesManager>.Instance.GetCurrentSite(httpContext).DefaultLanguageId : langId);
		}
		public void SetLanguageId(int value)
		{
			langId	= value;
		}
		private SiteItem GetSiteItem(Obrovio.CMS.Http.IHttpContext httpContext)
		{
			if (si == null)
				si = Obrovio.Common.Singleton<SitesManager>.Instance.GetCurrentSite(httpContext);
	
			return	si;
		}

		private SiteBindingItem SiteBindingItem (Obrovio.CMS.Http.IHttpContext httpContext)
		{
			if (sbi == null)
				sbi					= GetSiteItem(httpContext).GetBindingForHost(httpContext.RequestUri.Host);
			
			return sbi;
		}


		#region Private Methods
		private string PreventDoubleSlash(string url, Obrovio.CMS.Pages.TreeItem ti, Obrovio.CMS.Http.IHttpContext httpContext)
		{
			var cms = new GlobalXML(httpContext);
			string hostName = cms.HttpHost;

			if ((bool)Obrovio.CMS.Settings.Configuration.AppSettings.SSLSupport)
			{
				if (ti.RequireSSL || GetSiteItem(httpContext).EnableSSL || SiteBindingItem(httpContext).IsSslRequired)
					hostName = cms.HttpsHost;
			}

			if (url.StartsWith("/") && hostName.EndsWith("/"))
				hostName = hostName.Remove(hostName.Length - 1, 1);

			if (!(url.StartsWith("/")) && !(hostName.EndsWith("/")))
				hostName += "/";

			return hostName + url;
		}

		private void GenerateSiteMapForFolder(ref urlset url, Obrovio.CMS.Pages.TreeItem[] ti, Obrovio.CMS.Http.IHttpContext httpContext)
		{
			if (ti != null)
			{
				for (int i = 0 ; i < ti.Length ; i++)
				{
					if (ti[i].IsVisible)
					{
						// If the current tree item is a container, generate its sitemap reccursively.
						if (ti[i].IsFolder
							&&
							(
								!ApplicationConfiguration.Current.UseACLs
								||
								(ApplicationConfiguration.Current.UseACLs
									&&
								(bool)ti[i].GetACLEntry((Obrovio.Common.Security.MembershipUser)null).CanAccess)
							)
						)
							GenerateSiteMapForFolder(ref url, ti[i].Items, httpContext);
						else
						{
							// The ACL entry is requested for a null user. A folder that fails this
							// check ends up here and is skipped, so folders themselves never get a
							// row.
							if (!ApplicationConfiguration.Current.UseACLs || (ApplicationConfiguration.Current.UseACLs && (bool)ti[i].GetACLEntry((Obrovio.Common.Security.MembershipUser)null).CanAccess))
							{
								
								string treeItemUrl = ti[i].GetFullPath(GetLanguageId(httpContext), httpContext);
								// A page that is its parent's default item is listed under the
								// parent's path.
								if (ti[i].Parent != null && ti[i].Parent.DefaultItemId.HasValue && ti[i].Parent.DefaultItemId.Value == ti[i].TreeItemId)
									treeItemUrl = ti[i].Parent.GetFullPath(GetLanguageId(httpContext), httpContext);
								url.url.AddurlRow(new Uri(PreventDoubleSlash(treeItemUrl, ti[i], httpContext)), ti[i].DateModified, ChangesFrequency, Priority);
								// Clears the priority just set on the newly added row.
								url.url[url.url.Rows.Count-1].SetpriorityNull();
							}
						}
					}

				}
			}
		}
		#endregion

		public bool GetXmlSiteMap(out urlset url, Obrovio.CMS.Http.IHttpContext httpContext)
		{
			url = new urlset();

			GenerateSiteMapForFolder(ref url, Obrovio.Common.Singleton<PagesManager>.Instance.GetRootItems(httpContext), httpContext);

			// True only when at least one url row was added.
			return (url.url.Rows.Count > 0);
		}

		public string GetXmlSiteMap(Obrovio.CMS.Http.IHttpContext httpContext)
		{
			urlset xml;
			GetXmlSiteMap(out xml, httpContext);
			return xml.GetXml();
		}



	}
}
