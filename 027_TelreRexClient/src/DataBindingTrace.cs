/*
 * Turns on reporting of WPF data-binding errors. After Refresh reloads the trace settings,
 * messages at Error level go to the console and to a listener that calls Debug.Fail, so debug
 * builds stop on each broken binding.
 */
using System.Diagnostics;

namespace TelreRex.Client;

public static class DataBindingTrace
{
    public static void Enable()
    {
        PresentationTraceSources.Refresh();

        PresentationTraceSources.DataBindingSource.Listeners.Add(new ConsoleTraceListener());
        PresentationTraceSources.DataBindingSource.Listeners.Add(new DebugTraceListener());
        PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Error;
    }

    private sealed class DebugTraceListener : TraceListener
    {
        public override void Write(string? message)
        {
            System.Diagnostics.Debug.Fail(message);
        }

        public override void WriteLine(string? message)
        {
            System.Diagnostics.Debug.Fail(message);
        }
    }
}
