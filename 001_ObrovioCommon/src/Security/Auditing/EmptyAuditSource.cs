namespace Obrovio.Common.Security.Auditing
{
	/// <summary>
	/// Holds the three source values exactly as given. Nothing is trimmed or checked, unlike
	/// AuditSourceBag.
	/// </summary>
	public class EmptyAuditSource : IAuditable
	{
		private string auditSourceName;

		private string itemID_Name;

		private string itemName_Description;

		/// <summary>
		/// Gets the AuditSourceName.
		/// </summary>
		public string AuditSourceName => auditSourceName;

		/// <summary>
		/// Gets the Source ItemID_Name.
		/// </summary>
		public string ItemID_Name => itemID_Name;

		/// <summary>
		/// Gets the Source ItemName_Description.
		/// </summary>
		public string ItemName_Description => itemName_Description;

		/// <summary>
		/// Initializes a new instance of the EmptyAuditSource class.
		/// </summary>
		public EmptyAuditSource(string auditSourceName, string itemID_Name, string itemName_Description)
		{
			this.auditSourceName = auditSourceName;
			this.itemID_Name = itemID_Name;
			this.itemName_Description = itemName_Description;
		}
	}
}
