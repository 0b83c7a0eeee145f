/*
 * Reads and writes site and template records for the CMS through SQL Server functions, a view and
 * stored procedures. Site rows from cms.Sites_GetAll are mapped field by field into SiteItem
 * objects, and their bindings and metas are parsed from XML columns. Saving a site sends the item,
 * with its bindings and metas serialized as XML, and then writes the site, binding and meta ids
 * returned by the procedure back onto the same objects. Templates are read from a view sorted by
 * id and grouped so that each template carries all of its description rows. They are then joined
 * in memory with controls, control defaults and availability rules that are loaded separately.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Data.SqlClient;
using Obrovio.Common.DAL;
using Obrovio.CMS.Http;
using Obrovio.CMS.Templates;

namespace Obrovio.CMS.DAL
{
	/// <summary>
	/// This class implements CRUD database functions for CMS objects.
	/// </summary>
	internal partial class CmsDAL : UniformDatabaseAccess<CmsDAL>
	{

		#region Site

		/// <summary>
		/// Builds one SiteItem from a row of the site function result. Nullable columns become
		/// null, or an empty string for text, while the other columns are read with direct casts or
		/// Convert and must not be DBNull. For example, a DBNull in SIT_Enabled makes the bool
		/// unbox throw InvalidCastException.
		/// </summary>
		private SiteItem GetSiteItemFromDataRow(DataRow dr)
		{
			var siteId = Convert.ToInt16(dr[SIT_SiteId]);
			var name = dr[SIT_Name].ToString();
			var path = dr[SIT_Path].ToString();
			// Unboxing to int? works only when the column holds a boxed int. A smallint or bigint
			// column would throw here, so the column types must stay int.
			var baseTreeItemId = dr.IsNull(SIT_BaseTreeItemId) ? (int?)null : (int?)dr[SIT_BaseTreeItemId];
			var homePageId = dr.IsNull(SIT_HomePage) ? (int?) null : (int?) dr[SIT_HomePage];
			var page403 = dr.IsNull(SIT_Page403) ? (int?) null : (int?) dr[SIT_Page403];
			var page404 = dr.IsNull(SIT_Page404) ? (int?) null : (int?) dr[SIT_Page404];
			var page500 = dr.IsNull(SIT_Page500) ? (int?) null : (int?) dr[SIT_Page500];
			var enableSSL = dr.IsNull(SIT_EnableSSL) ? (bool?) null : (bool?) dr[SIT_EnableSSL];
			// The column is unboxed as byte before the enum cast, so it must be a tinyint. A
			// stored value with no matching enum member still casts without error.
			var selectionType = (SiteItem.SiteLanguageSelection) (byte) dr[SIT_LanguageSelection];
			// The default language comes from the LNG_LanguageId column of the same row rather
			// than from a SIT_ column.
			var defaultLanguageId = (int) dr[LNG_LanguageId];
			var enabled = (bool) dr[SIT_Enabled];
			var masterPage = dr.IsNull(SIT_MasterPage) ? string.Empty : dr[SIT_MasterPage].ToString();
			var redirectUrl = dr.IsNull(SIT_Redirect) ? string.Empty : dr[SIT_Redirect].ToString();
			var favIcon = dr.IsNull(SIT_Icon) ? null : (byte[]) dr[SIT_Icon];
			var favIconContentType = dr.IsNull(SIT_ContentType) ? string.Empty : dr[SIT_ContentType].ToString();
			var dateModified = Convert.ToDateTime(dr[SIT_DateModified]);
			var dateCreated = Convert.ToDateTime(dr[SIT_DateCreated]);

			var enableAnalytic = Convert.ToBoolean(dr[SIT_EnableAnalytic]);
			var trackingId = dr.IsNull(SIT_TrackingId) ? string.Empty : dr[SIT_TrackingId].ToString();
			var enableAnalyticsDisplayFeatures = Convert.ToBoolean(dr[SIT_EnableAnalyticDisplayFeatures]);

			// The sitemap and robots modes are stored as bytes and cast to SiteFeatureMode. A
			// number with no named member passes through unchecked.
			var xmlSitemap = (Enums.SiteFeatureMode) Convert.ToByte(dr[SIT_XMLSiteMap]);
			var xmlSitemapPath = dr.IsNull(SIT_XMLSiteMapPath) ? string.Empty : dr[SIT_XMLSiteMapPath].ToString();
			var xmlContent = dr.IsNull(SIT_XMLContent) ? string.Empty : dr[SIT_XMLContent].ToString();

			var robotsTxt = (Enums.SiteFeatureMode) Convert.ToByte(dr[SIT_RobotsTxt]);
			var robotsAllowIndexing = Convert.ToBoolean(dr[SIT_RobotsAllowIndexing]);
			var robotsTxtContent = dr.IsNull(SIT_RobotsTxtContent) ? string.Empty : dr[SIT_RobotsTxtContent].ToString();

			// Bindings and metas arrive as XML text in the row. A DBNull column is passed to the
			// parsers as an empty string, never as null.
			var bindings = GetSiteBindingItemsFromXml(dr.IsNull(Sites_Bindings) ? string.Empty : dr[Sites_Bindings].ToString());
			var meta = GetSiteMetaItemFromXml(dr.IsNull(Sites_Metas) ? string.Empty : dr[Sites_Metas].ToString());

			var si = new SiteItem(siteId, name, path, baseTreeItemId, homePageId, page403, page404, page500, enableSSL, selectionType,
					defaultLanguageId, enabled, masterPage, redirectUrl, favIcon, favIconContentType, dateModified, dateCreated, 
					enableAnalytic, trackingId, enableAnalyticsDisplayFeatures, xmlSitemap, xmlSitemapPath, xmlContent,
					robotsTxt, robotsAllowIndexing, robotsTxtContent, bindings, meta);

			return si;
		}

		/// <summary>
		/// Maps every row returned by the function. An empty result gives an empty list, not null.
		/// </summary>
		internal List<SiteItem> Sites_GetAll()
		{
			var ret = GetDataTable(@"SELECT * FROM cms.Sites_GetAll();")
					.AsEnumerable()
					.Select(dr => GetSiteItemFromDataRow(dr))
					.ToList();
			return ret;
		}

		internal SiteItem Sites_GetById(short siteId)
		{
			// The filter names the site id column of the function's result. If no row matches,
			// null is returned.
			var q = @"SELECT * FROM cms.Sites_GetAll() WHERE [SIT_SiteId] = @SIT_SiteId";
			// If more than one row matched the filter, FirstOrDefault keeps only the first.
			var si = GetDataTable(q, false, new SqlParameter(@"@SIT_SiteId", siteId))
					.AsEnumerable()
					.Select(dr => GetSiteItemFromDataRow(dr))
					.FirstOrDefault();
			return si;
		}

		/// <summary>
		/// Deletes the site from the database. The site must already be marked for deletion for this to work.
		/// This does not remove its associated binding entries. The binding entries are tied via foreign key cascade delete.
		/// </summary>
		/// <param name="siteId">Site Id to delete</param>
		/// <param name="userId"></param>
		/// <param name="login"></param>
		/// <param name="clientIp"></param>
		/// <param name="permanent"></param>
		/// <param name="transaction">optional: An external transaction to run this command within.</param>
		/// <returns>True, if any rows were affected</returns>
		internal bool Sites_Delete(short siteId, int userId, string login, int clientIp, bool permanent, SqlTransactionContainer transaction = null)
		{
			// Success is judged from the procedure's RETURN value, not from the affected-row
			// count. The lambda passed to ExecuteStoredProcedure is a separate argument whose
			// result is not used here.
			var returnValue = new SqlParameter { Direction = ParameterDirection.ReturnValue };
			ExecuteStoredProcedure(@"cms.Sites_Delete", transaction, cmd => cmd > 0,
				new SqlParameter(@"@SIT_SiteId", siteId),
				new SqlParameter(@"@SIT_DeletedUserId", userId),
				new SqlParameter(@"@SIT_DeletedLogin", login),
				new SqlParameter(@"@SIT_DeletedClientIp", clientIp),
				new SqlParameter(@"@Permanent", permanent),
				returnValue);
			// A positive return code gives true. For example, 1 gives true, while 0 or -1 gives
			// false.
			var result = Convert.ToInt32(returnValue.Value);
			return result > 0;
		}

		/// <summary>
		/// Removes the deleted flag from specified site.
		/// </summary>
		/// <param name="siteId"></param>
		/// <returns></returns>
		internal bool Sites_Restore(short siteId)
		{
			// Restore follows the same return-value pattern as Sites_Delete but takes no
			// transaction, so it runs on its own.
			var returnValue = new SqlParameter { Direction = ParameterDirection.ReturnValue };
			ExecuteStoredProcedure(@"cms.Sites_Restore", cmd => cmd > 0,
				new SqlParameter(@"@SIT_SiteId", siteId),
				returnValue);
			var result = Convert.ToInt32(returnValue.Value);
			return result > 0;
		}

		internal bool Sites_Save(SiteItem si, IHttpContext httpContext)
		{
			// This parameter is InputOutput. The procedure writes the saved site id back into it,
			// and the id is copied onto the item once the save succeeds. When SiteId boxes to
			// null, DBNull is sent instead.
			var siteIdParam = new SqlParameter(@"@SIT_SiteId", (object)si.SiteId ?? DBNull.Value)
			{
				Direction = ParameterDirection.InputOutput,
				SqlDbType = SqlDbType.SmallInt
			};


			// The parameter type is set to VarBinary explicitly, so a missing icon is still sent
			// as a typed binary DBNull.
			var sqlFavIconParam = new SqlParameter(@"@SIT_Icon", SqlDbType.VarBinary);
			if (si.FavIcon == null)
				sqlFavIconParam.Value = DBNull.Value;
			else
				sqlFavIconParam.Value = si.FavIcon;

			// Receives XML that maps the binding ids sent in to the ids stored by the procedure.
			// It is decoded after the call.
			var outputBindingIds = new SqlParameter(@"@XmlBindingIds", SqlDbType.Xml)
			{
				Direction = ParameterDirection.Output
			};

			// Receives the same kind of id map for the meta entries.
			var outputMetaIds = new SqlParameter(@"@XmlMetaIds", SqlDbType.Xml)
			{
				Direction = ParameterDirection.Output
			};

			var returnValue = new SqlParameter { Direction = ParameterDirection.ReturnValue };

			// Bindings and metas are turned into XElements here and passed as SqlXml through a
			// reader created at the call.
			var xBindings = GetXmlFromSiteBindingItems(si.Bindings);
			var xMeta = GetXmlFromSiteMetaItems(si.Metas);

			// Path and redirect are always sent as empty strings, whatever the item holds. The
			// home and error page ids are resolved through httpContext, and each getter is called
			// twice: once to test HasValue and once to read Value. Empty option strings are sent
			// as DBNull.
			ExecuteStoredProcedure(@"cms.Sites_Save", cmd => cmd > 0,
				siteIdParam,
				new SqlParameter(@"@SIT_Name", si.Name),
				new SqlParameter(@"@SIT_Path", string.Empty),
				new SqlParameter(@"@SIT_BaseTreeItemId", si.BaseTreeItemId.HasValue ? (object) si.BaseTreeItemId.Value : DBNull.Value),
				new SqlParameter(@"@SIT_HomePage", si.GetHomePageId(httpContext).HasValue ? (object) si.GetHomePageId(httpContext).Value : DBNull.Value),
				new SqlParameter(@"@SIT_Page403", si.GetPage403Id(httpContext).HasValue ? (object) si.GetPage403Id(httpContext).Value : DBNull.Value),
				new SqlParameter(@"@SIT_Page404", si.GetPage404Id(httpContext).HasValue ? (object) si.GetPage404Id(httpContext).Value : DBNull.Value),
				new SqlParameter(@"@SIT_Page500", si.GetPage500Id(httpContext).HasValue ? (object)si.GetPage500Id(httpContext).Value : DBNull.Value),
				new SqlParameter(@"@SIT_EnableSSL", si._enableSSL.HasValue ? (object) si._enableSSL.Value : DBNull.Value),
				new SqlParameter(@"@SIT_LanguageSelection", (byte) si.SiteLanguageSelectionMethod),
				new SqlParameter(@"@LNG_LanguageId", si.DefaultLanguageId),
				new SqlParameter(@"@SIT_Enabled", si.Enabled),
				new SqlParameter(@"@SIT_MasterPage", string.IsNullOrEmpty(si.MasterPage) ? (object) DBNull.Value : si.MasterPage),
				new SqlParameter(@"@SIT_Redirect", string.Empty),
				sqlFavIconParam,
				new SqlParameter(@"@SIT_ContentType", string.IsNullOrEmpty(si.FavIconContentType) ? (object)DBNull.Value : si.FavIconContentType),
				new SqlParameter(@"@SIT_EnableAnalytic", si.AnalyticsOptions.Enabled),
				new SqlParameter(@"@SIT_TrackingId", string.IsNullOrEmpty(si.AnalyticsOptions.TrackingId) ? (object)DBNull.Value : si.AnalyticsOptions.TrackingId),
				new SqlParameter(@"@SIT_EnableAnalyticDisplayFeatures", si.AnalyticsOptions.EnableDisplayFeatures),
				new SqlParameter(@"@SIT_XMLSiteMap", (byte) si.XmlSitemapOptions.Mode),
				new SqlParameter(@"@SIT_XMLSiteMapPath", string.IsNullOrEmpty(si.XmlSitemapOptions.SiteMapPath) ? (object)DBNull.Value : si.XmlSitemapOptions.SiteMapPath),
				new SqlParameter(@"@SIT_XMLContent", string.IsNullOrEmpty(si.XmlSitemapOptions.Content) ? (object)DBNull.Value : si.XmlSitemapOptions.Content),
				new SqlParameter(@"@SIT_RobotsTxt", (byte) si.RobotsOptions.Mode),
				new SqlParameter(@"@SIT_RobotsAllowIndexing", (bool) si.RobotsOptions.AllowIndexing),
				new SqlParameter(@"@SIT_RobotsTxtContent", string.IsNullOrEmpty(si.RobotsOptions.Content) ? (object) DBNull.Value : si.RobotsOptions.Content),
				new SqlParameter(@"@Sites_Bindings", new System.Data.SqlTypes.SqlXml(xBindings.CreateReader())),
				new SqlParameter(@"@Sites_Metas", new System.Data.SqlTypes.SqlXml(xMeta.CreateReader())),
				outputBindingIds,
				outputMetaIds,
				returnValue);
			// Only a return value of exactly 1 counts as success. Any other value returns false
			// and leaves SiteId and the child ids as they were.
			var result = Convert.ToInt32(returnValue.Value);
			if (result == 1)
			{
				// Writes the id back onto the item, so a newly inserted site takes the id the
				// procedure assigned.
				si.SiteId = Convert.ToInt16(siteIdParam.Value);
				// parse bindingIds for site binding ids and assign
				if (outputBindingIds.Value != null && !outputBindingIds.Value.Equals(DBNull.Value))
				{
					// Each map entry pairs an id sent in (Key) with its stored id (Value). For
					// example, an entry with key 3 and value 57 changes a binding whose
					// HostHeaderId is 3 to 57. If no key matches, FirstOrDefault yields a default
					// pair, and HostHeaderId becomes that pair's default Value.
					var bindingIdMap = Sites_DecodeIds(XElement.Parse(outputBindingIds.Value.ToString()));
					foreach(var sbi in si.Bindings)
					{
						var tmp = bindingIdMap.FirstOrDefault(x => x.Key == sbi.HostHeaderId);
						sbi.HostHeaderId = tmp.Value;
						// Every binding is given the site's id, which matters when the site itself
						// was just inserted.
						sbi.SiteId = si.SiteId; /* fix for creating of new site */
					}
				}
				// parse MetaIds for site meta ids and assign
				if (outputMetaIds.Value != null && !outputMetaIds.Value.Equals(DBNull.Value))
				{
					var metaIdMap = Sites_DecodeIds(XElement.Parse(outputMetaIds.Value.ToString()));
					foreach (var smi in si.Metas)
					{
						// Lookup is by the meta's current MetaId, the key sent in, as for the
						// bindings; an id missing from the map sets MetaId to 0.
						var tmp = metaIdMap.FirstOrDefault(x => x.Key == smi.MetaId);
						smi.MetaId = tmp.Value;
						smi.SiteId = si.SiteId; /* fix for creating of new site */
					}
				}
				return true;
			}
			else
				return false;
		}

		#endregion


		#region Template Accessors

		/// <summary>
		/// Returns a TemplateDescription from a data row.
		/// </summary>
		/// <param name="dr"></param>
		/// <returns></returns>
		private TemplateDescription GetTemplateDescriptionFromDataRow(DataRow dr)
		{
			// Convert.ToString turns a DBNull name or description into an empty string.
			// Convert.ToInt32 throws on a DBNull language id.
			var adminLanguageId = Convert.ToInt32(dr[TPL_AdminLanguageId]);
			var localName = Convert.ToString(dr[TPL_LocalName]);
			var description = Convert.ToString(dr[TPL_Description]);

			return new TemplateDescription(adminLanguageId, localName, description);
		}

		/// <summary>
		/// Returns a Template from a data row.
		/// </summary>
		/// <param name="dr"></param>
		/// <param name="descriptions"></param>
		/// <returns></returns>
		private Template GetTemplateFromDataRow(DataRow dr, IEnumerable<TemplateDescription> descriptions)
		{
			// Maps the template columns of one view row. The descriptions for that template are
			// gathered by the caller and passed in. Nullable text columns become empty strings,
			// and the image becomes null.
			var templateId = Convert.ToInt32(dr[TPL_TemplateId]);
			var name = Convert.ToString(dr[TPL_Name]);
			var image = dr.IsNull(TPL_Image) ? null : (byte[])dr[TPL_Image];
			var dynamicUrls = Convert.ToBoolean(dr[TPL_DynamicUrls]);
			var backendControlType = Convert.ToByte(dr[TPL_BackendControlType]);
			var dateCreated = Convert.ToDateTime(dr[TPL_DateCreated]);
			var dateModified = Convert.ToDateTime(dr[TPL_DateModified]);
			var frontendType = Convert.ToByte(dr[TPL_FrontendType]);
			var masterPage = dr.IsNull(TPL_MasterPage) ? string.Empty : Convert.ToString(dr[TPL_MasterPage]);
			var pageAspx = dr.IsNull(TPL_PageAspx) ? string.Empty : Convert.ToString(dr[TPL_PageAspx]);
			var page = dr.IsNull(TPL_Page) ? string.Empty : Convert.ToString(dr[TPL_Page]);
			var editAscx = dr.IsNull(TPL_EditAscx) ? string.Empty : Convert.ToString(dr[TPL_EditAscx]);
			var editControl = dr.IsNull(TPL_EditControl) ? string.Empty : Convert.ToString(dr[TPL_EditControl]);
			var availableByDefault = Convert.ToBoolean(dr[TPL_AvailableByDefault]);
			var blockUserEdit = Convert.ToBoolean(dr[TPL_BlockUserEdit]);
			// The API availability stays null when the column is DBNull. It is cast to the
			// nullable enum when the Template is built.
			var controlsApiAvailability = dr.IsNull(TPL_ControlsApiAvailability) ? (byte?) null : Convert.ToByte(dr[TPL_ControlsApiAvailability]);

			return new Template(templateId, name, image, dynamicUrls, (BackendControlType)backendControlType, dateCreated, dateModified, (FrontendType)frontendType, masterPage, pageAspx, page, editAscx, editControl, availableByDefault, blockUserEdit, (Enums.TemplateControlAvailability?)controlsApiAvailability, descriptions);
		}

		/// <summary>
		/// Fetches a DataTable of all the templates.
		/// </summary>
		/// <returns></returns>
		private DataTable GetTemplatesView()
		{
			// Ordering by template id keeps all rows of one template adjacent, which the grouping
			// loop in GetTemplatesList depends on.
			return GetDataTable(@"SELECT * FROM cms.TemplatesView ORDER BY TPL_TemplateId");
		}

		/// <summary>
		/// Returns a collection of all the templates with their descriptions.
		/// </summary>
		/// <returns></returns>
		private List<Template> GetTemplatesList()
		{
			// The view returns one row per template and description, so rows are grouped by
			// template id. For example, with ids 1, 1, 2, at i = 2 the id changes and template 1
			// is built from row 1 with two descriptions. After the loop, i equals 3, and template
			// 2 is built from row 2 with one description. The index is declared outside the loop
			// so it remains available after the loop ends.
			var i = 0;
			var id = 0;
			var templatesView = GetTemplatesView();

			var templates = new List<Template>();
			var descriptions = new List<TemplateDescription>();

			// Without this guard, an empty view would reach Rows[i - 1] with i = 0 and throw. With
			// it, the method returns an empty list.
			if (templatesView.Rows.Count > 0)
			{
				for (i = 0; i < templatesView.Rows.Count; i++)
				{
					if (i == 0) id = (int)templatesView.Rows[i][TPL_TemplateId];
					if (i > 0 && id != (int)templatesView.Rows[i][TPL_TemplateId])
					{
						// The finished template is built from row i - 1, the last row of its
						// group, together with the descriptions collected so far.
						templates.Add(GetTemplateFromDataRow(templatesView.Rows[i - 1], descriptions));
						descriptions.Clear();
						id = (int)templatesView.Rows[i][TPL_TemplateId];
					}
					descriptions.Add(GetTemplateDescriptionFromDataRow(templatesView.Rows[i]));
				}
				templates.Add(GetTemplateFromDataRow(templatesView.Rows[i - 1], descriptions));
			}
			return templates;
		}

		/// <summary>
		/// Returns a collection of templates for the cache.
		/// </summary>
		/// <returns></returns>
		internal List<Template> GetTemplates()
		{
			// Loads templates, controls, control defaults and availability rules in four separate
			// reads, then attaches them to each template by matching ids in memory.
			var templates = GetTemplatesList();
			var templateControls = GetTemplatesControls();
			var tplDefaults = GetTemplatesControlsDefaults();
			var templatesAvailability = GetTemplatesAvailability();

			foreach (var tpl in templates)
			{
				var tplControls = templateControls.Where(tc => tc.TemplateId == tpl.TemplateId).ToList();
				tplControls.ForEach(c =>
				{
					// Defaults are keyed by LanguageId. Two defaults for one control with the same
					// language make ToDictionary throw ArgumentException.
					c.Defaults = tplDefaults.Where(d => d.TemplateControlId == c.ControlId).ToDictionary(key => key.LanguageId);
				});
				// Controls are keyed by ControlName, so a duplicate name within one template also
				// throws.
				tpl.Controls = tplControls.ToDictionary(key => key.ControlName);
				// TemplateId.Value throws if a template has no id. The rules are appended to any
				// rules the template already holds.
				tpl.AvailabilityRules.AddRange(templatesAvailability.Where(a => a.TemplateId == tpl.TemplateId.Value).ToList());
			}

			return templates;
		}

		/// <summary>
		/// Inserts or updates a template.
		/// </summary>
		/// <param name="templateId"></param>
		/// <param name="name"></param>
		/// <param name="image"></param>
		/// <param name="dynamicUrls"></param>
		/// <param name="backendControlType"></param>
		/// <param name="frontendType"></param>
		/// <param name="masterPage"></param>
		/// <param name="pageAspx"></param>
		/// <param name="page"></param>
		/// <param name="editAscx"></param>
		/// <param name="editControl"></param>
		/// <param name="availableByDefault"></param>
		/// <param name="blockUserEdit"></param>
		/// <param name="controlsApiAvailability"></param>
		/// <param name="adminLanguageId">Null if the description isn't populated.</param>
		/// <param name="localName">Null if the description isn't populated.</param>
		/// <param name="description">Null if the description isn't populated.</param>
		/// <returns></returns>
		private int? SaveTemplateInternal(int? templateId, string name, byte[] image, bool? dynamicUrls, byte? backendControlType, byte? frontendType, string masterPage, string pageAspx, string page, string editAscx, string editControl, bool? availableByDefault, bool? blockUserEdit, byte? controlsApiAvailability, int? adminLanguageId, string localName, string description)
		{
			// A null templateId is sent as DBNull, and the procedure writes the resulting id back
			// through this InputOutput parameter.
			var templateIdParam = new SqlParameter(@"@TPL_TemplateId", templateId ?? (object) DBNull.Value)
			{
				SqlDbType = SqlDbType.Int,
				Direction = ParameterDirection.InputOutput
			};

			// The parameter type is set to VarBinary explicitly so a null image is sent as a typed
			// binary DBNull.
			var imageParam = new SqlParameter(@"@TPL_Image", image ?? (object)DBNull.Value)
			{
				SqlDbType = SqlDbType.VarBinary,
				Direction = ParameterDirection.Input
			};

			// Null nullable values, and text that is null or empty, are all sent as DBNull, so an
			// empty string and null reach the procedure alike. The description fields are null
			// when no description is being saved.
			ExecuteStoredProcedure(@"cms.Templates_Save", cmd => cmd > 0,
				templateIdParam,
				new SqlParameter(@"@TPL_Name", string.IsNullOrEmpty(name) ? (object) DBNull.Value : name),
				imageParam,
				new SqlParameter(@"@TPL_DynamicUrls", dynamicUrls ?? (object) DBNull.Value),
				new SqlParameter(@"@TPL_BackendControlType", backendControlType ?? (object) DBNull.Value),
				new SqlParameter(@"@TPL_FrontendType", frontendType ?? (object) DBNull.Value),
				new SqlParameter(@"@TPL_MasterPage", string.IsNullOrEmpty(masterPage) ? (object) DBNull.Value : masterPage),
				new SqlParameter(@"@TPL_PageAspx", string.IsNullOrEmpty(pageAspx) ? (object) DBNull.Value : pageAspx),
				new SqlParameter(@"@TPL_Page", string.IsNullOrEmpty(page) ? (object) DBNull.Value : page),
				new SqlParameter(@"@TPL_EditAscx", string.IsNullOrEmpty(editAscx) ? (object)DBNull.Value : editAscx),
				new SqlParameter(@"@TPL_EditControl", string.IsNullOrEmpty(editControl) ? (object) DBNull.Value : editControl),
				new SqlParameter(@"@TPL_AvailableByDefault", availableByDefault ?? (object) DBNull.Value),
				new SqlParameter(@"@TPL_BlockUserEdit", blockUserEdit ?? (object) DBNull.Value),
				new SqlParameter(@"@TPL_ControlsApiAvailability", controlsApiAvailability ?? (object) DBNull.Value),
				new SqlParameter(@"@TPL_AdminLanguageId", adminLanguageId ?? (object) DBNull.Value),
				new SqlParameter(@"@TPL_LocalName", string.IsNullOrEmpty(localName) ? (object) DBNull.Value : localName),
				new SqlParameter(@"@TPL_Description", string.IsNullOrEmpty(description) ? (object) DBNull.Value : description));
			// When an id was supplied, it is returned as is, and the output parameter is not read.
			if (templateId.HasValue) return templateId.Value;
			// Reads the id the procedure wrote into the parameter. The unbox to int? requires the
			// value to be a boxed int.
			return (int?) templateIdParam.Value;
		}

		#endregion
	}
}
