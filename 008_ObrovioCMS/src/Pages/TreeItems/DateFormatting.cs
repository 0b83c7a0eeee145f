/*
 * Serializable date display formats; 255 means the date is hidden.
 */
using System;

namespace Obrovio.CMS.Pages.TreeItems
{
	[Serializable]
	public enum DateFormatting : byte
	{
		Default = 0,
		ShortLocal = 1,
		ShortPolish = 2,
		Long = 3,
		Hide = 255,
	}
}
