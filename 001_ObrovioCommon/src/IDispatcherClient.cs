/*
 * A client whose RunTask is dispatched repeatedly at the interval given by DispatchInterval.
 */
using System;

namespace Obrovio.Common
{
	public interface IDispatcherClient
	{
		void RunTask();
		TimeSpan DispatchInterval { get; }
	}
}
