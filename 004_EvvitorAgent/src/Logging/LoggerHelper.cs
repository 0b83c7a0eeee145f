/*
 * Translates log levels in both directions between Microsoft.Extensions.Logging's LogLevel and the
 * LogEventLevel enum that resolves in this namespace, pairing values by meaning, so Trace goes
 * with Verbose and Critical with Fatal. The seven named values round-trip unchanged. Logger.Log
 * calls GetLogLevel on every entry before writing it.
 */
using Microsoft.Extensions.Logging;
using Serilog.Events;

namespace Evvitor.Agent.Logging
{
    public static class LoggerHelper
    {
        public static Microsoft.Extensions.Logging.LogLevel GetMsExtLogLevel(this LogEventLevel logEventLevel)
        {
            switch (logEventLevel)
            {
                case LogEventLevel.Verbose:
                    return Microsoft.Extensions.Logging.LogLevel.Trace;
                case LogEventLevel.Debug:
                    return Microsoft.Extensions.Logging.LogLevel.Debug;
                case LogEventLevel.Information:
                    return Microsoft.Extensions.Logging.LogLevel.Information;
                case LogEventLevel.Warning:
                    return Microsoft.Extensions.Logging.LogLevel.Warning;
                case LogEventLevel.Error:
                    return Microsoft.Extensions.Logging.LogLevel.Error;
                case LogEventLevel.Fatal:
                    return Microsoft.Extensions.Logging.LogLevel.Critical;
                case LogEventLevel.Off:
                    return Microsoft.Extensions.Logging.LogLevel.None;
                default:
                    // A value outside the named cases, such as an arbitrary integer cast to the
                    // enum, falls back to None, just as Off does.
                    return Microsoft.Extensions.Logging.LogLevel.None;
            }
        }

        public static LogEventLevel GetLogLevel(this LogLevel msLogEventLevel)
        {
            switch (msLogEventLevel)
            {
                case LogLevel.Trace:
                    return LogEventLevel.Verbose;
                case LogLevel.Debug:
                    return LogEventLevel.Debug;
                case LogLevel.Information:
                    return LogEventLevel.Information;
                case LogLevel.Warning:
                    return LogEventLevel.Warning;
                case LogLevel.Error:
                    return LogEventLevel.Error;
                case LogLevel.Critical:
                    return LogEventLevel.Fatal;
                case LogLevel.None:
                    // Logger.Write rejects Off with an exception, so None is never written at its
                    // own level. Any unnamed value reaches Off through the default case and ends
                    // up the same way.
                    return LogEventLevel.Off;
                default:
                    return LogEventLevel.Off;
            }
        }
    }
}
