/*
 * Describes an auditable object by its source name, item id and description.
 */
namespace Obrovio.Common.Security.Auditing
{
	public interface IAuditable
	{
		public string AuditSourceName { get; }
		public string ItemID_Name { get; }
		public string ItemName_Description { get; }
	}
}
