/*
 * Row container that uses the base ColumnMapping as its column mapper.
 */
namespace Obrovio.Common.DAL
{
	public class RowContainer : RowContainer<ColumnMapping>
	{
		public RowContainer(ColumnMapping columnMapper, object[] rowValues): base(columnMapper, rowValues)
		{ }
	}
}
