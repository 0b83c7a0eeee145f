/*
 * Serializable byte-backed switch for a site feature: disabled, automatic or manual.
 */
using System;

namespace Obrovio.CMS.Enums
{
	[Serializable]
	public enum SiteFeatureMode : byte
	{
		Disabled = 0,
		Auto = 1,
		Manual = 2,
	}
}
