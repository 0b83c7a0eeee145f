/*
 * Wraps the standard Guid format specifiers, and builds GUIDs whose first ten bytes stay random
 * while the last six hold a local timestamp.
 */
using System;

namespace Obrovio.Common;

public static class GuidEx
{
	/// <summary>
	/// 1c9cd6d5474f4f3e9c5bcc11f3b76df1
	/// </summary>
	public static string ToStringDigits(this Guid guid) => guid.ToString("N");

	/// <summary>
	/// 1c9cd6d5-474f-4f3e-9c5b-cc11f3b76df1
	/// </summary>
	public static string ToStringDigitsWithHyphens(this Guid guid) => guid.ToString("D");

	/// <summary>
	/// {1c9cd6d5-474f-4f3e-9c5b-cc11f3b76df1}
	/// </summary>
	public static string ToStringDigitsWithHyphensAndBraces(this Guid guid) => guid.ToString("B");

	/// <summary>
	/// (1c9cd6d5-474f-4f3e-9c5b-cc11f3b76df1)
	/// </summary>
	public static string ToStringDigitsWithHyphensAndParentheses(this Guid guid) => guid.ToString("P");

	/// <summary>
	/// {0x1c9cd6d5,0x474f,0x4f3e,{0x9c,0x5b,0xcc,0x11,0xf3,0xb7,0x6d,0xf1}}
	/// </summary>
	public static string ToStringCpp(this Guid guid) => guid.ToString("X");

	public static Guid NewSequentialGuid(this Guid guid)
	{
		byte[]? binaryGuid = Guid.NewGuid().ToByteArray();
		var basedate = new DateTime(1900, 01, 01);
		DateTime now = DateTime.Now;
		var days = new TimeSpan(now.Ticks - basedate.Ticks);
		TimeSpan timeOfDay = now.TimeOfDay;
		byte[]? daysArray = BitConverter.GetBytes(days.Days);
		// Time of day is counted in units of about 3.333 ms, 300 per second, so noon, 43,200,000
		// ms, gives 12,960,001.
		byte[]? millisecondsArray = BitConverter.GetBytes((long)(timeOfDay.TotalMilliseconds / 3.333333));
		// The reversal puts the most significant byte first on little-endian hosts, so the copies
		// store the low 16 bits of the day count in bytes 10–11 and the low 32 bits of the time in
		// bytes 12–15.
		Array.Reverse(daysArray);
		Array.Reverse(millisecondsArray);
		Array.Copy(daysArray, daysArray.Length - 2, binaryGuid, binaryGuid.Length - 6, 2);
		Array.Copy(millisecondsArray, millisecondsArray.Length - 4, binaryGuid, binaryGuid.Length - 4, 4);
		return new Guid(binaryGuid);
	}
}
