/*
 * Serializable service element kinds numbered 1 to 5, from Package to Item.
 */
using System;

namespace Obrovio.CMS.Enums
{
	[Serializable]
	public enum ServiceElementType
	{
        Package = 1,
		BigGroup = 2,
		ItemsGroup = 3,
		ItemsSubGroup = 4,
		Item = 5,
	}
}
