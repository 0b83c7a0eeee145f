/*
 * Extends the settings contract for connection strings with a default connection string, a
 * settable name for it, and all name/string pairs.
 */
using System.Collections.Generic;

namespace Obrovio.Common.Application.Configuration
{
    public interface IConnectionStringsProvider : IAppSettingsProvider
    {
        string DefaultConnectionString { get; }

        string DefaultConnectionStringName { get; set; }

        KeyValuePair<string, string>[] AllConnectionStrings { get; }
    }
}
