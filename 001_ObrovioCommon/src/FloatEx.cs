/*
 * Formats floats with two decimals and a dot, and writes a ulong as eight big-endian bytes.
 */
using System;
using System.Buffers.Binary;

namespace Obrovio.Common;

public static class FloatEx
{
	/// <summary>
	/// The comma replacement keeps a dot under comma-decimal cultures, so 3.5 gives "3.50".
	/// </summary>
	public static string ToString(float value) => value.ToString("0.00").Replace(',', '.');

	public static string ToString(float? value)
	{
		if (value == null)
			return string.Empty;
		return value.Value.ToString("0.00").Replace(',', '.');
	}
	public static byte[] ToBytesBigEndian(this ulong value)
	{
		var buffer = new byte[sizeof(ulong)];
		BinaryPrimitives.WriteUInt64BigEndian(buffer, value);
		return buffer;
	}
}
