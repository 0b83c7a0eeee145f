/*
 * Session store reduced to reading and writing string values by key.
 */
namespace Obrovio.CMS.Http
{
	public interface ISession
	{
		string GetString(string key);

		void SetString(string key, string value);
	}
}
