/*
 * Extension helpers that append an item, compute a weighted average, pack bool sequences into
 * integers and unpack integers into bool arrays, convert ints to and from little-endian bytes,
 * find an XML descendant and flatten trees. Element i always stands for bit i, so ToBitArray and
 * the To-integer methods invert each other. Many methods call Count and ElementAt inside their
 * loops, so a lazy source is enumerated again on each pass.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Obrovio.Common;

public static class IEnumerableEx
{
	private const int BitsPerByte = 8;
	private const int BitsPerShort = sizeof(short) * BitsPerByte;
	private const int BitsPerInt = sizeof(int) * BitsPerByte;
	private const int BitsPerLong = sizeof(long) * BitsPerByte;
	/// <summary>
	/// Deferred: source is read only when the result is enumerated, and value comes after all its
	/// elements.
	/// </summary>
	public static IEnumerable<T> Add<T>(this IEnumerable<T> source, T value)
	{
		foreach (T s in source) yield return s; // return each of the original elements individually
		yield return value; // return our value
	}

	public static decimal WeightedAverage<TSource>(this IEnumerable<TSource> source,
		Func<TSource, decimal> valueSelector, Func<TSource, decimal> weightSelector)
	{
		decimal weightedValueSum = 0;
		decimal weightSum = 0;

		foreach (TSource item in source)
		{
			decimal value = valueSelector(item);
			decimal weight = weightSelector(item);

			weightedValueSum += weight * value;
			weightSum += weight;
		}

		// The result is Σ(weight·value)/Σweight: values 10 and 20 with weights 1 and 3 give 70/4 =
		// 17.5. A zero weight sum, including an empty source, returns 0 with no division.
		if (weightSum != 0)
			return weightedValueSum / weightSum;

		return 0;
	}
	[ExcludeFromCodeCoverage]
	public static byte ToByte(this IEnumerable<bool> source)
	{
		var value = 0;
		// Elements past the eighth are ignored; {true, false, true} gives 0b101 = 5.
		for (var i = 0; i < Math.Min(source.Count(), BitsPerByte); i++)
			value += (source.ElementAt(i) ? 1 : 0) << i;
		return (byte) value;
	}
	[ExcludeFromCodeCoverage]
	public static short ToInt16(this IEnumerable<bool> source)
	{
		var value = 0;
		for (var i = 0; i < Math.Min(source.Count(), BitsPerShort); i++)
			value += (source.ElementAt(i) ? 1 : 0) << i;
		// The sum is built as an int and then truncated, so a true 16th element sets the sign bit
		// and the short is negative.
		return (short) value;
	}
	[ExcludeFromCodeCoverage]
	public static int ToInt32(this IEnumerable<bool> source)
	{
		var value = 0;
		for (var i = 0; i < Math.Min(source.Count(), BitsPerInt); i++)
			value += (source.ElementAt(i) ? 1 : 0) << i;
		return value;
	}
	[ExcludeFromCodeCoverage]
	public static long ToInt64(this IEnumerable<bool> source)
	{
		long value = 0;
		// The 1L keeps the shift 64-bit; an int shift count is masked to five bits, so bits 32–63
		// would wrap onto the low ones.
		for (var i = 0; i < Math.Min(source.Count(), BitsPerLong); i++)
			value += (source.ElementAt(i) ? 1L : 0L) << i;
		return value;
	}
	[ExcludeFromCodeCoverage]
	public static ushort ToUInt16(this IEnumerable<bool> source)
	{
		uint value = 0;
		for (var i = 0; i < Math.Min(source.Count(), BitsPerShort); i++)
			value += (uint) ((source.ElementAt(i) ? 1 : 0) << i);
		return (ushort) value;
	}
	[ExcludeFromCodeCoverage]
	public static uint ToUInt32(this IEnumerable<bool> source)
	{
		uint value = 0;
		// Unchecked, 1 << 31 is int.MinValue, and the uint cast turns it into 0x80000000, so bit
		// 31 is still set.
		for (var i = 0; i < Math.Min(source.Count(), BitsPerInt); i++)
			value += (uint) ((source.ElementAt(i) ? 1 : 0) << i);
		return value;
	}
	[ExcludeFromCodeCoverage]
	public static ulong ToUInt64(this IEnumerable<bool> source)
	{
		ulong value = 0;
		for (var i = 0; i < Math.Min(source.Count(), BitsPerLong); i++)
			value += (ulong) ((source.ElementAt(i) ? 1L : 0L) << i);
		return value;
	}
	[ExcludeFromCodeCoverage]
	public static IEnumerable<bool> ToBitArray(this int value)
	{
		var bits = new bool[BitsPerInt];
		// Bit i of value becomes element i, lowest first: 5 gives true, false, true, then 29
		// false.
		for (var i = 0; i < BitsPerInt; i++) bits[i] = (value & (1 << (i % BitsPerInt))) != 0;
		return bits;
	}

	public static IEnumerable<byte> ToByteArray(this int value)
	{
		var size = sizeof(int);
		var bytes = new byte[size];
		// Shifting left by 8·i and then right by 24 leaves byte 3−i of value in the low eight
		// bits, stored at bytes[3−i], so the output is little-endian: 0x01020304 gives 04, 03, 02,
		// 01.
		for (var i = size - 1; i >= 0; i--) bytes[size - i - 1] = (byte) ((value << (i * BitsPerByte)) >> (BitsPerInt - BitsPerByte));
		return bytes;
	}
	[ExcludeFromCodeCoverage]
	public static IEnumerable<bool> ToBitArray(this long value)
	{
		var bits = new bool[BitsPerLong];
		for (var i = 0; i < BitsPerLong; i++) bits[i] = (value & (1L << (i % BitsPerLong))) != 0;
		return bits;
	}
	[ExcludeFromCodeCoverage]
	public static IEnumerable<bool> ToBitArray(this short value)
	{
		var bits = new bool[BitsPerShort];
		for (var i = 0; i < BitsPerShort; i++) bits[i] = (value & (1 << (i % BitsPerShort))) != 0;
		return bits;
	}
	[ExcludeFromCodeCoverage]
	public static IEnumerable<bool> ToBitArray(this byte value)
	{
		var bits = new bool[BitsPerByte];
		for (var i = 0; i < BitsPerByte; i++) bits[i] = (value & (1 << (i % BitsPerByte))) != 0;
		return bits;
	}
	[ExcludeFromCodeCoverage]
	public static IEnumerable<bool> ToBitArray(this uint value)
	{
		var bits = new bool[BitsPerInt];
		// uint & int promotes both to long; the sign-extended 1 << 31 still has bit 31 set, so the
		// top bit is tested correctly.
		for (var i = 0; i < BitsPerInt; i++) bits[i] = (value & (1 << (i % BitsPerInt))) != 0;
		return bits;
	}
	[ExcludeFromCodeCoverage]
	public static IEnumerable<bool> ToBitArray(this ulong value)
	{
		var bits = new bool[BitsPerLong];
		for (var i = 0; i < BitsPerLong; i++) bits[i] = (value & (1UL << (i % BitsPerLong))) != 0;
		return bits;
	}
	[ExcludeFromCodeCoverage]
	public static IEnumerable<bool> ToBitArray(this ushort value)
	{
		var bits = new bool[BitsPerShort];
		for (var i = 0; i < BitsPerShort; i++) bits[i] = (value & (1 << (i % BitsPerShort))) != 0;
		return bits;
	}

	public static IEnumerable<int> ToIntArray(this IEnumerable<byte> value)
	{
		var size = sizeof(int);
		// Only whole groups of four are read, so trailing bytes are dropped: six bytes give one
		// int.
		var arrSize = value.Count() / size;
		var values = new int[arrSize];
		for (var i = 0; i < arrSize; i++)
		{
			var counter = i * size;
			values[i] = value.ElementAt(counter);
			for (int j = counter + 1; j < Math.Min(value.Count(), counter + size); j++)
			{
				int val = value.ElementAt(j);
				// Bytes combine little-endian as in ToByteArray(int): 04, 03, 02, 01 gives
				// 0x01020304.
				values[i] += val << ((j - counter) * BitsPerByte);
			}
		}

		return values;
	}
	[ExcludeFromCodeCoverage]
	public static IEnumerable<long> ToLongArray(this IEnumerable<byte> value)
	{
		var size = sizeof(long);
		int arrSize = value.Count() / size;
		// With 1–7 bytes one value is still built from the bytes present, so 01, 02 gives 0x0201.
		if (arrSize == 0)
			arrSize = 1;
		var values = new long[arrSize];
		for (var i = 0; i < arrSize; i++)
		{
			int counter = i * size;
			values[i] = value.ElementAt(counter);
			for (int j = counter + 1; j < Math.Min(value.Count(), counter + size); j++)
			{
				long val = value.ElementAt(j);
				values[i] += val << ((j - counter) * BitsPerByte);
			}
		}

		return values;
	}
	[ExcludeFromCodeCoverage]
	public static IEnumerable<byte> ToByteArray(this IEnumerable<int> value)
	{
		IEnumerable<byte> finalResult = new byte[] { };
		// Each int adds its four little-endian bytes through a deferred Concat chain, which undoes
		// ToIntArray.
		for (var i = 0; i < value.Count(); i++)
			finalResult = finalResult.Concat(value.ElementAt(i).ToByteArray());
		return finalResult;
	}
	/// <summary>
	/// Returns the first descendant element in document order whose local name matches, ignoring
	/// namespaces, or null. String.Compare here is case-sensitive and culture-aware.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public static XElement GetElement(this XElement xelement, string nodeName) => xelement
		.DescendantNodes().FirstOrDefault(n =>
			n is XElement element
			&& element.NodeType == XmlNodeType.Element
			&& string.Compare(nodeName, element.Name.LocalName) == 0) as XElement;
	/// <summary>
	/// Pre-order: the node first, then each child's subtree in turn; a null child list counts as
	/// empty.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public static IEnumerable<T> Flatten<T>(this T node, Func<T, IEnumerable<T>> selector) =>
		new[] { node }
			.Concat(selector(node)?.SelectMany(x => Flatten(x, selector)) ?? new T[] { });
	[ExcludeFromCodeCoverage]
	public static IEnumerable<T> Flatten<T>(this IEnumerable<T> nodes, Func<T, IEnumerable<T>> selector)
	{
		var enumerable = nodes;
		// All given nodes come first, then each node's descendants, so roots A (child B) and C
		// yield A, C, B. The selector runs on the roots in this loop and on deeper levels only
		// when the result is enumerated.
		foreach (T node in nodes)
			enumerable = enumerable.Concat(selector(node)?.SelectMany(x => Flatten(x, selector))
			                               ?? new T[] { });
		return enumerable;
	}
}
