/*
 * Converts a decimal to 16 bytes and back. ToByteArray writes the four ints from decimal.GetBits
 * as little-endian groups, and ToDecimal reads that layout at any offset, so the round trip keeps
 * scale and sign.
 */
using System;

namespace Obrovio.Common;

public static class DecimalEx
{
	public static byte[] ToByteArray(this decimal number)
	{
		var bytes = new byte[16];
		// Per decimal.GetBits, bits[0] is the lowest 32 bits of the 96-bit integer, bits[2] the
		// highest, and bits[3] the scale and sign.
		Int32[] bits = decimal.GetBits(number);
		int hi = bits[0];
		int med = bits[1];
		int low = bits[2];
		int sizeHi = bits[3];
		bytes[0] = (byte) hi;
		bytes[1] = (byte) (hi >> 8);
		bytes[2] = (byte) (hi >> 16);
		bytes[3] = (byte) (hi >> 24);
		bytes[4] = (byte) med;
		bytes[5] = (byte) (med >> 8);
		bytes[6] = (byte) (med >> 16);
		bytes[7] = (byte) (med >> 24);
		bytes[8] = (byte) low;
		bytes[9] = (byte) (low >> 8);
		bytes[10] = (byte) (low >> 16);
		bytes[11] = (byte) (low >> 24);
		bytes[12] = (byte) sizeHi;
		bytes[13] = (byte) (sizeHi >> 8);
		bytes[14] = (byte) (sizeHi >> 16);
		bytes[15] = (byte) (sizeHi >> 24);
		return bytes;
	}

	/// <summary>
	/// Reads the 16 bytes written by ToByteArray, starting at startIndex, back into a decimal.
	/// </summary>
	public static decimal ToDecimal(this byte[] bytes, int startIndex)
	{
		// At least 16 bytes must follow startIndex, and the last int must hold a valid scale and
		// sign, or the read or the decimal constructor throws.
		var bits = new int[4];
		for (int i = 0; i < 4; i++)
			bits[i] = System.Buffers.Binary.BinaryPrimitives.ReadInt32LittleEndian(bytes.AsSpan(startIndex + i * 4));
		return new decimal(bits);
	}
}
