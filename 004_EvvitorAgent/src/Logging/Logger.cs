/*
 * Adapts Microsoft.Extensions.Logging calls onto a Serilog file logger and, optionally, the
 * console. The constructor builds the file logger only when the configured minimum level is not
 * Off. Log formats each entry and passes it to Write, which shifts the level down by one to
 * Serilog's numbering and serializes writes with a lock. Any failure while formatting or writing
 * is caught and written at Error instead.
 */
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.File;
using Evvitor.Agent;
using System;

namespace Evvitor.Agent.Logging
{
    public class Logger : Microsoft.Extensions.Logging.ILogger
    {
        private readonly Serilog.Core.Logger log;
        private bool OutputToConsole;
        private ILoggerConfig config;

        public Logger(ILoggerConfig config)
        {
            this.config = config;
            // When the level is Off, log stays null and OutputToConsole stays false, so every
            // later Write does nothing.
            if (config.MinimumLevel != LogEventLevel.Off)
            {
                var builder = new LoggerConfiguration().WriteTo.File(config.FilePath, Serilog.Events.LogEventLevel.Verbose,
                    "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    rollOnFileSizeLimit: true)
                .MinimumLevel.Is((Serilog.Events.LogEventLevel)((int)config.MinimumLevel - 1));
                log = builder.CreateLogger();

                OutputToConsole = config.OutputToConsole;
            }
        }


        public IDisposable BeginScope<TState>(TState state)
        {
            return null;
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            // Returns true for every level, so filtering happens only inside Serilog.
            return true;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception,
            Func<TState, Exception, string> formatter)
        {
            try
            {

                string txt = formatter(state, exception);
                // Entries that format to null or empty text are dropped without being written.
                if (string.IsNullOrEmpty(txt))
                    return;

                this.Write(logLevel.GetLogLevel(), txt);

            }
            catch (Exception ex)
            {
                // This path is also taken for LogLevel.None: it maps to Off, Write throws
                // InvalidOperationException, and that exception is logged at Error.
                this.Write(ex);
            }
        }

        /// <summary>
        /// Export log message to textfile
        /// </summary>
        /// <param name="level">Log Level</param>
        /// <param name="message">Message content</param>
        public void Write(LogEventLevel level, string message)
        {
            if (level == LogEventLevel.Off)
            {
                throw new InvalidOperationException("Level cannot be off");
            }
            if (log != null)
            {
                // Locking on the shared logger lets concurrent callers write one entry at a time.
                lock (log)
                {
                    log.Write((Serilog.Events.LogEventLevel)((int)level - 1), message);

                }
            }
            if (OutputToConsole)
                Console.WriteLine(message);
          
        }


        /// <summary>
        /// Export error to extenal textfile
        /// </summary>
        /// <param name="ex">Exception Message</param>
        public void Write(Exception ex)
        {
            if (log != null)
            {
                lock (log)
                {
                    log.Write(Serilog.Events.LogEventLevel.Error, ex.ToString());

                }
            }
            if(OutputToConsole)
                Console.WriteLine(ex.ToString());

        }
    }
}
