/*
 * A tree item that redirects. Its settings come from a RedirectConfig deserialized from the
 * display options string, or from a default one when that string is null or empty.
 */
using Obrovio.CMS.Enums;
using Obrovio.Common;

namespace Obrovio.CMS.Pages.TreeItems
{
	public class TreeItemRedirect : TreeItem
	{
		private RedirectConfig redirectConfig;

		internal TreeItemRedirect(string displayOptions)
		{
			if(!string.IsNullOrEmpty(displayOptions))
				redirectConfig = (RedirectConfig)SerializableBase.Deserialize(displayOptions, typeof(RedirectConfig));
			else
				redirectConfig = new RedirectConfig();
		}
		public bool IsPermanentRedirect
		{
			get { return this.redirectConfig.IsPermanentRedirect; }
		}
		public RedirectTarget RedirectTargetType
		{
			get { return this.redirectConfig.RedirectTargetType; }
		}
		/// <summary>
		/// The target's name and id reuse the base item's TypeName and BindedId.
		/// </summary>
		public string TargetRedirectName
		{
			get { return this.TypeName; }
		}
		public int? TargetRedirectId
		{
			get { return this.BindedId; }
		}
	}
}
