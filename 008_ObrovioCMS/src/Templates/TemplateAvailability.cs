/*
 * Holds one availability rule for a template: its order Index, whether it is Enabled, the
 * languages it is limited to and the folders it covers. Template.IsAvailable reads these fields,
 * and TemplateAvailabilityList fills in Template and TemplateId when a rule is added. The nested
 * folder entry names one tree item and whether its subfolders count too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrovio.Common;
using Obrovio.CMS.Http;

namespace Obrovio.CMS.Templates
{
	public class TemplateAvailability
	{
		int? templateAvailabilityId;
		int index;
		bool enabled;
		List<Language> languages;
		List<TemplateFolderAvailability> folderAvailability;

		public TemplateAvailability(int templateId, int? templateAvailabilityId, int index, bool enabled, List<Language> languages, List<TemplateFolderAvailability> folderAvailability)
		{
			this.TemplateId = templateId;
			this.templateAvailabilityId = templateAvailabilityId;
			this.index = index;
			this.enabled = enabled;
			this.languages = languages;
			this.folderAvailability = folderAvailability;
		}

		public int TemplateId { get; internal set; }

		internal int? TemplateAvailabilityId
		{
			get { return templateAvailabilityId; }
			set { templateAvailabilityId = value; }
		}

		public Template Template { get; internal set; }

		public int Index
		{
			get { return index; }
			set { index = value; }
		}

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		/// <summary>
		/// An empty list means the rule applies in any language.
		/// </summary>
		public List<Language> Languages { get { return languages; } }

		public List<TemplateFolderAvailability> FolderAvailability
		{
			get { return folderAvailability; }
		}

		public class TemplateFolderAvailability
		{

			int treeItemId;
			bool includeSubFolders;

			public TemplateFolderAvailability(int treeItemId, bool includeSubFolders)
			{
				this.treeItemId = treeItemId;
				this.includeSubFolders = includeSubFolders;
			}

			public int TreeItemId
			{
				get { return treeItemId; }
			}

			public bool IncludeSubFolders
			{
				get { return includeSubFolders; }
			}

			/// <summary>
			/// Returns the item's full path in its first used language. When PagesManager finds no
			/// item, it returns the bare id as text, such as "42".
			/// </summary>
			public string GetItemFullPath(IHttpContext httpContext)
			{
				var item = Singleton<Pages.PagesManager>.Instance.GetPathItem(TreeItemId);
				if (item != null)
				{
					return item.GetFullPath(item.GetUsedLanguages(false).FirstOrDefault().LanguageId, httpContext);
				}
				return TreeItemId.ToString();
			}
		}
	}
}
