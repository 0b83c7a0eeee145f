/*
 * Logging thresholds ordered by severity, from Off (0) to Fatal (6).
 */
namespace Evvitor.Agent.Logging
{
    public enum LogEventLevel
    {
        Off = 0,
        Verbose = 1,
        Debug = 2,
        Information = 3,
        Warning = 4,
        Error = 5,
        Fatal = 6,
    }
}
