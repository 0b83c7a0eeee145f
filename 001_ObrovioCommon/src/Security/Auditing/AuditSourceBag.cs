/*
 * Copies an auditable source's three name strings, keeping at most the first 50 characters of
 * each, and exposes them again through IAuditable.
 */
namespace Obrovio.Common.Security.Auditing
{
	internal class AuditSourceBag : IAuditable
	{
		private string auditSourceName;

		private string itemID_Name;

		private string itemName_Description;

		string IAuditable.AuditSourceName => auditSourceName;

		string IAuditable.ItemID_Name => itemID_Name;

		string IAuditable.ItemName_Description => itemName_Description;

		internal AuditSourceBag(IAuditable source)
		{
			// A null source leaves all three as empty strings. A null value from a non-null source
			// stays null, because the length checks skip it. A 60-character name, for example, is
			// cut to 50 characters through StringEx.Left.
			auditSourceName = string.Empty;
			itemID_Name = string.Empty;
			itemName_Description = string.Empty;
			if (source != null)
			{
				auditSourceName = source.AuditSourceName;
				itemID_Name = source.ItemID_Name;
				itemName_Description = source.ItemName_Description;
				if (!string.IsNullOrEmpty(auditSourceName) && auditSourceName.Length > 50)
				{
					auditSourceName = StringEx.Left(auditSourceName, 50);
				}
				if (!string.IsNullOrEmpty(itemID_Name) && itemID_Name.Length > 50)
				{
					itemID_Name = StringEx.Left(itemID_Name, 50);
				}
				if (!string.IsNullOrEmpty(itemName_Description) && itemName_Description.Length > 50)
				{
					itemName_Description = StringEx.Left(itemName_Description, 50);
				}
			}
		}
	}
}
