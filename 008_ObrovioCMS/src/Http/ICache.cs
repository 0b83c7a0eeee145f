/*
 * Keyed object cache; Set stores a value until an absolute expiry time.
 */
using System;

namespace Obrovio.CMS.Http
{
	public interface ICache
	{
		object Get(string key);

		void Set(string key, object value, DateTime absoluteExpiration);

		void Remove(string key);
	}
}
