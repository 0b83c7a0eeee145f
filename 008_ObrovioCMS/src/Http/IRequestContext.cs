/*
 * Exposes a per-request correlation id as a Guid.
 */
using System;

namespace Obrovio.CMS.Http
{
	public interface IRequestContext
	{
		Guid CorrelationId { get; }
	}
}
