/*
 * Identifies where template data is stored: a database record with one or two ids, or a temporary
 * entry identified by a Guid. The constructor is private, so keys come only from the static
 * factories. RegenerateTemporary switches an existing key to temporary.
 */
using System;

namespace Obrovio.CMS.Templates
{
	[Serializable]
	public class TemplateDataSourceKey
	{
		int? databaseId;
		int? databaseId2;
		Guid? temporaryGuid;

		TemplateDataSourceType dataSourceType;

		private TemplateDataSourceKey() { }

		/// <summary>
		/// Ignores databaseId2. A key from CreateTemporary returns false until RegenerateTemporary
		/// supplies a Guid.
		/// </summary>
		public bool HasAnyId()
		{
			return temporaryGuid.HasValue || databaseId.HasValue;
		}

		/// <summary>
		/// Keeps any databaseId already set, so the key is temporary but still refers to its
		/// record.
		/// </summary>
		public void RegenerateTemporary(Guid temporaryGuid)
		{
			this.temporaryGuid = temporaryGuid;
			this.dataSourceType = TemplateDataSourceType.Temporary;
		}

		public int? DatabaseId { get { return databaseId; } }
		public int? DatabaseId2 { get { return databaseId2; } }
		public Guid? TemporaryGuid { get { return temporaryGuid; } }
		public TemplateDataSourceType DataSourceType { get { return dataSourceType; } }

		public static TemplateDataSourceKey CreateDatabase(int databaseId)
		{
			var result = new TemplateDataSourceKey();
			result.dataSourceType = TemplateDataSourceType.Database;
			result.temporaryGuid = null;
			result.databaseId = databaseId;
			return result;
		}


		public static TemplateDataSourceKey CreateDatabase2(int databaseId, int databaseId2)
		{
			var result = new TemplateDataSourceKey();
			result.dataSourceType = TemplateDataSourceType.Database;
			result.temporaryGuid = null;
			result.databaseId = databaseId;
			result.databaseId2 = databaseId2;
			return result;
		}

		public static TemplateDataSourceKey CreateTemporary()
		{
			var result = new TemplateDataSourceKey();
			result.dataSourceType = TemplateDataSourceType.Temporary;
			result.temporaryGuid = null;
			result.databaseId = null;
			return result;
		}
		/// <summary>
		/// A parseable Guid string gives a temporary key that still carries the tree item id. Any
		/// other string, such as an empty one, gives a database key whose id is null when
		/// treeItemId is null.
		/// </summary>
		internal static TemplateDataSourceKey CreateFromTemplatePageParams(int? treeItemId, string temporaryGuidString)
		{
			if (Guid.TryParse(temporaryGuidString, out Guid temporaryGuid))
			{
				return new TemplateDataSourceKey()
				{
					dataSourceType = TemplateDataSourceType.Temporary,
					databaseId = treeItemId,
					temporaryGuid = temporaryGuid
				};
			}
			else
			{
				var result = new TemplateDataSourceKey();
				result.dataSourceType = TemplateDataSourceType.Database;
				result.databaseId = treeItemId;
				result.temporaryGuid = null;
				return result;
			}
		}
	}
}
