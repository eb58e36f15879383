using System.Diagnostics;

namespace TelreRex.MobileApp.Infrastructure
{
    /// <summary>
    /// Debug console: the lines go to the debugger's output in debug builds only.
    /// </summary>
    public static class ConsoleD
    {
        [Conditional("DEBUG")]
        public static void WriteLine(string text)
        {
            Debug.WriteLine(text);
        }
    }
}
