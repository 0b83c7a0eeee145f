/*
 * Serializable tab kinds; zero is a custom tab, then summary, payment and finish.
 */
using System;

namespace Obrovio.CMS.Enums
{
	[Serializable]
	public enum ServiceTabType
	{
		Custom = 0,
		Summary = 1,
		Payment = 2,
		Finish = 3,
	}
}
