/*
 * Read-only access to named string settings, by name or by position, with a key list and an
 * existence check.
 */
namespace Obrovio.Common.Application.Configuration
{
    public interface IAppSettingsProvider
    {
        string this[int index] { get; }

        string this[string name] { get; }

        string[] AllKeys { get; }

        bool HasKey(string name);
    }
}
