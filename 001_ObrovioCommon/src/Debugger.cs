using System;

namespace Obrovio.Common
{
    /// <summary>
    /// Diagnostic sink: writes a message or an exception that the caller has handled to the trace
    /// listeners.
    /// </summary>
    public static class Debugger
    {
        public static void Debug(object value)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, value));
        }
    }
}
