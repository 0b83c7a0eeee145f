/*
 * Serializable time display formats, 24- or 12-hour, with 255 hiding the time.
 */
using System;

namespace Obrovio.CMS.Pages.TreeItems
{
	[Serializable]
	public enum TimeFormatting : byte
	{
		Default = 0,
		Time24H = 1,
		Time24HWithSeconds = 2,
		Time12H = 3,
		Time12HWithSeconds = 4,
		Hide = 255,
	}
}
