/*
 * Holds one process-wide flag, TraceUnknownSettings, readable and settable through a static
 * property.
 */
namespace TelreRex
{
    public static class DebugEnvironment
    {
        public static bool TraceUnknownSettings { get; set; }
    }
}
