/*
 * Gives access to app settings and connection strings through one object.
 */
namespace Obrovio.Common.Application.Configuration
{
    public interface IConfigurationProvider
    {
        IAppSettingsProvider AppSettings { get; }

        IConnectionStringsProvider ConnectionStrings { get; }
    }
}
