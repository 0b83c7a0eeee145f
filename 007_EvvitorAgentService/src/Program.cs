using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging.Configuration;
using Microsoft.Extensions.Logging.EventLog;
using Evvitor.Agent.Service;
using Evvitor.Agent.Service.Config;
using System.Runtime.InteropServices;

namespace Evvitor.Agent.Service
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            EvvitorApplicationContext.Init();

            var builder = Host.CreateApplicationBuilder(args);
            _ = builder.Services.AddWindowsService(options =>
            {
#if DEBUG
                options.ServiceName = "EvvitorAgentDEBUG";
#else
                options.ServiceName = "EvvitorAgent";
#endif
            });

            LoggerProviderOptions.RegisterProviderOptions<EventLogSettings, EventLogLoggerProvider>(builder.Services);

            _ = builder.Services.AddSingleton<EvvitorAgent>();
            _ = builder.Services.AddHostedService<WindowsBackgroundService>();

            var host = builder.Build();
            host.Run();
        }
    }
}
