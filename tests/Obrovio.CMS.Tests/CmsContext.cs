using Obrovio.Common;
using Obrovio.Common.Application.Configuration;

namespace Obrovio.CMS.Tests;

/// <summary>
/// The host's application context for these tests: its database is SQL Server at a closed
/// local port, so every data call ends in SqlClient.
/// </summary>
static class CmsContext
{
    class Provider : ApplicationContextProvider
    {
        readonly IConfigurationProvider configuration = new ConfigurationProvider(null, new[]
        {
            new KeyValuePair<string, string>("DefaultConnectionString",
                "Server=tcp:127.0.0.1,1;Database=cms;User ID=cms;Password=cms;Encrypt=false;Connect Timeout=2;ConnectRetryCount=0")
        });

        public override IConfigurationProvider Configuration => configuration;
    }

    static readonly object gate = new object();

    public static void Ensure()
    {
        lock (gate)
            if (!ApplicationContext.ContextExists)
                ApplicationContext.Current = new Provider();
    }
}
