/*
 * Provides URL and markup helpers bound to one request's IHttpContext. ReplaceUrlTags turns page
 * and attachment tokens into application paths, looking them up in PagesManager and
 * AttachmentsManager for the user's language, or for the default language from Languages when the
 * user has none. The other members build absolute addresses from the request host and application
 * path, read the tree item id from request variables, and extract or wrap image paths.
 */
using System;
using System.Text;

using Obrovio.Common;

using Obrovio.CMS.Http;
using Obrovio.CMS.Attachments;
using Obrovio.CMS.Pages;



namespace Obrovio.CMS
{
	public class GlobalXML
	{
		public const string QUERYSTRING_DATABASE_ID = "databaseId";
		private readonly IHttpContext httpContext;

		public GlobalXML(IHttpContext httpContext)
		{
			this.httpContext = httpContext;
		}

		/// <summary>
		/// Example: with application path /cms and res a${Link.12}b, the split gives a and 12}b.
		/// The text before the brace parses as 12, so if page 12 exists the part becomes /cms plus
		/// its full path plus b, otherwise 12b. The brace must lie within the first eight
		/// characters; parts failing either check are rejoined without their ${Link. prefix.
		/// </summary>
		public void ReplaceUrlTags(ref string res)
		{
			int i, j, k, linkedTreeItemID;
			string[] parts = { "${Link." };
			if (string.IsNullOrEmpty(res)) return;
			string appPath, resolvedLink;

			appPath = httpContext.RequestApplicationPath;
			// A root path of / becomes empty, so the resolved link starts with whatever
			// GetFullPath or GetDownloadPath returns.
			if (appPath.EndsWith("/")) appPath = appPath.Remove(appPath.Length - 1, 1);
			parts[0] = "${Link.";
			string[] v = res.Split(parts, StringSplitOptions.None);
			if (v.Length > 0)
			{
				for (i = 1; i < v.Length; i++)
				{
					j = v[i].IndexOf('}');
					if (j >= 0 && j < 8)
					{
						if (int.TryParse(v[i].Substring(0, j), out linkedTreeItemID))
						{
							if (Singleton<PagesManager>.Instance.GetPathItem(linkedTreeItemID) != null)
								resolvedLink = appPath + Singleton<PagesManager>.Instance.GetPathItem(linkedTreeItemID).GetFullPath(this.CurrentUserLanguageId, httpContext);
							else resolvedLink = linkedTreeItemID.ToString();
							v[i] = resolvedLink + v[i].Substring(j + 1);
						}
					}
				}

				StringBuilder sb = new StringBuilder();
				res = "";
				for (i = 0; i < v.Length; i++)
				{
					sb.Append(v[i]);
				}
				res = sb.ToString();
			}


			// ATTACHMENTS
			parts[0] = "${Attachment.";
			// Attachment tokens go through the same steps after page links are replaced, using the
			// attachment's download path.
			v = res.Split(parts, StringSplitOptions.None);
			if (v.Length > 0)
			{
				for (i = 1; i < v.Length; i++)
				{
					k = 0;
					j = v[i].IndexOf('}');
					if (j >= 0 && j < 8)
					{
						if (int.TryParse(v[i].Substring(0, j), out k))
						{
							if (Singleton<AttachmentsManager>.Instance.GetAttachment(k, true) != null)
								resolvedLink = appPath + Singleton<AttachmentsManager>.Instance.GetAttachment(k, true).GetDownloadPath(this.CurrentUserLanguageId, httpContext);
							else resolvedLink = k.ToString();
							v[i] = resolvedLink + v[i].Substring(j + 1);
						}
					}
				}

				StringBuilder sb = new StringBuilder();
				res = "";
				for (i = 0; i < v.Length; i++)
				{
					sb.Append(v[i]);
				}
				res = sb.ToString();
			}
		}

		public string HttpHost
		{
			get
			{
				// Always uses the http scheme, whatever the connection; HttpsHost is the https
				// counterpart, and both end with a slash.
				return "http://" + httpContext.RequestUri.Host + "/";
			}
		}

		public string HttpsHost
		{
			get
			{
				return "https://" + httpContext.RequestUri.Host + "/";
			}
		}

		public string GetFullAppRoot
		{
			get
			{
				string http;
				if (httpContext.RequestIsSecureConnection) http = "https://";
				else http = "http://";
				// The scheme follows the current connection, and a slash is added only when the
				// application path lacks one, so /cms and /cms/ both give scheme, host and /cms/.
				if (httpContext.RequestApplicationPath.Substring(httpContext.RequestApplicationPath.Length - 1, 1) == "/") return http + httpContext.RequestUri.Host + httpContext.RequestApplicationPath;
				else return http + httpContext.RequestUri.Host + httpContext.RequestApplicationPath + "/";
			}
		}

		public string GetXMLPath(int currentTreeItemId)
		{
			string http;
			if (httpContext.RequestIsSecureConnection) http = "https://";
			else http = "http://";
			// The whole address, including the trailing SiteMapId parameter with no value, is
			// URL-encoded as one string.
			if (httpContext.RequestApplicationPath.Substring(httpContext.RequestApplicationPath.Length - 1, 1) == "/") return WebUtility.UrlEncode(http + httpContext.RequestUri.Host + httpContext.RequestApplicationPath + "Menu.ashx?TreeItemId=" + currentTreeItemId.ToString() + "&SiteMapId=");
			else return WebUtility.UrlEncode(http + httpContext.RequestUri.Host + httpContext.RequestApplicationPath + "/Menu.ashx?TreeItemId=" + currentTreeItemId.ToString() + "&SiteMapId=");
		}

		public string GetXMLBanerPath
		{
			get
			{
				string http;
				if (httpContext.RequestIsSecureConnection) http = "https://";
				else http = "http://";
				if (httpContext.RequestApplicationPath.Substring(httpContext.RequestApplicationPath.Length - 1, 1) == "/") return http + httpContext.RequestUri.Host + httpContext.RequestApplicationPath + "Baner.ashx?BanerId=";
				else return http + httpContext.RequestUri.Host + httpContext.RequestApplicationPath + "/Baner.ashx?BanerId=";
			}
		}

		/// <summary>
		/// Pobiera TreeItemId z adresu
		/// </summary>
		public int currentTreeItemId
		{
			get
			{
				int id;
				// Prefers TreeItemId and falls back to databaseId; the negative results separate
				// the cases: -1 when neither is given, -2 when TreeItemId is not a number, -3 when
				// databaseId is not a number.
				if (string.IsNullOrEmpty(httpContext.GetRequestVariable("TreeItemId")))
					if (string.IsNullOrEmpty(httpContext.GetRequestVariable(QUERYSTRING_DATABASE_ID))) return -1;
					else if (int.TryParse(httpContext.GetRequestVariable(QUERYSTRING_DATABASE_ID), out id)) return id;
					else return -3;
				else if (int.TryParse(httpContext.GetRequestVariable("TreeItemId"), out id)) return id;
				else return -2;
			}
		}

		public string ClearImgTab(string img)
		{
			string src;
			// Needs src= after the first character; the character right after it is taken as the
			// quote, and the value runs to the next occurrence of it. Example: <img
			// src='pics/a.png'> yields /pics/a.png; values starting with http come back unchanged,
			// and input without a usable src is returned as given.
			int src1 = img.IndexOf("src=");
			if (src1 > 0)
			{
				src1 += "src=".Length;
				int src2;
				char separator = img.ToCharArray()[src1];
				src1++;
				src2 = img.IndexOf(separator, src1);
				if (src2 > 0)
				{
					src = img.Substring(src1, src2 - src1);
					if (src.StartsWith("http")) return src;
					if (!src.StartsWith("/")) src = "/" + src;
					return src;
				}
			}
			return img;
		}

		public string ImgToImgTag(string path)
		{
			if (path.StartsWith("/") || path.StartsWith("http"))
				return string.Format("<img src=\"{0}\" temp_src=\"{1}\" alt=\"\" border=\"0\" />", path, path);
			return string.Format("<img src=\"{0}\" temp_src=\"{1}\" alt=\"\" border=\"0\" />", "/" + path, "/" + path);
		}

		private int CurrentUserLanguageId
		{
			get
			{
				var lngId = httpContext.UserLanguageId;
				return (lngId.HasValue) ? lngId.GetValueOrDefault() : Singleton<Languages>.Instance.GetDefaultLanguageId(this.httpContext);
			}
		}
	}
}
