namespace Obrovio.Common.Extensions
{
	/// <summary>
	/// Reads a data row value as T: DBNull gives the default, as Utils.GetValueOrDefault does.
	/// </summary>
	internal static class ObjectExtensions
	{
		internal static T GetValueOrDefault<T>(this object o, T defaultValue = default(T))
		{
			return Utils.GetValueOrDefault(o, defaultValue);
		}
	}
}
