/*
 * Serializable choice of date, time or both; zero is the default.
 */
using System;

namespace Obrovio.CMS.Pages.TreeItems
{
	[Serializable]
	public enum DateTimeType : byte
	{
		Default = 0,
		Date = 1,
		Time = 2,
		DateTime = 3,
	}
}
