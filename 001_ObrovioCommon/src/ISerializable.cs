/*
 * Turns an object into a string; this is the namespace's own interface, separate from
 * System.Runtime.Serialization.ISerializable.
 */
using System;
using Newtonsoft.Json;

namespace Obrovio.Common
{
	public interface ISerializable
	{
		String Serialize();
	}
}
