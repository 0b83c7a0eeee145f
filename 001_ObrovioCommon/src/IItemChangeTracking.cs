/*
 * An item that reports through IsModified whether it has been changed.
 */
namespace Obrovio.Common
{
	public interface IItemChangeTracking
	{
		bool IsModified { get; }
	}
}
