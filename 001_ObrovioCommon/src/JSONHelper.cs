/*
 * Converts objects to and from UTF-8 JSON with DataContractJsonSerializer.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Obrovio.Common;

public class JSONHelper
{
	public static string Serialize<T>(T obj)
	{
		// The runtime type is used, so a derived object is written with its own members.
		var serializer = new DataContractJsonSerializer(obj.GetType());
		using var ms = new MemoryStream();
		serializer.WriteObject(ms, obj);
		return Encoding.UTF8.GetString(ms.ToArray());
	}
	public static T Deserialize<T>(string json)
	{
		// This instance only supplies the type and needs a parameterless constructor.
		var obj = System.Activator.CreateInstance<T>();
		using var ms = new MemoryStream(Encoding.UTF8.GetBytes(json));
		var serializer = new DataContractJsonSerializer(obj.GetType());
		return (T) serializer.ReadObject(ms);
	}
}
