using System;

namespace EvraVio.CYROREX.Model.Utilities
{
    /// <summary>
    /// Console logger. Every overload except the Exception one is silenced unless
    /// CYROREXState.DebugLogsEnabled is set.
    /// </summary>
    public static class DebugLogger
    {
        public static void Log(string message)
        {
            if (!CYROREXState.DebugLogsEnabled) return;
            Console.WriteLine(message);
        }

        /// <summary>
        /// Always writes, whatever DebugLogsEnabled is set to.
        /// </summary>
        public static void Log(Exception ex)
        {
            Console.WriteLine($"{ex.Message} {ex.StackTrace}");
        }

        public static void Log(int count)
        {
            if (!CYROREXState.DebugLogsEnabled) return;
            Console.WriteLine(count);
        }

        public static void Log(bool value)
        {
            if (!CYROREXState.DebugLogsEnabled) return;
            Console.WriteLine(value);
        }
    }
}
