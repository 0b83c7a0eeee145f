/*
 * Serializable lock outcome: positive values mean the lock was obtained, negative values name
 * where concurrency failed, and zero is unknown.
 */
using System;

namespace Obrovio.CMS
{
	[Serializable]
	public enum LockResult : int
	{
		Unknown = 0,
		LockObtainedSuccessfully = 1,
		LockObtainedSuccessfullyCouldBeShared = 2,
		LocalConcurrencyFailure = -1,
		InMemoryConcurrencyFailure = -2,
		SharedConcurrencyFailure = -3,
	}
}
