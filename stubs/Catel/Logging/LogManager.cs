// Stands in for Catel's Catel.Logging.LogManager.
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Catel.Logging;

public static class LogManager
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static ILog GetCurrentClassLogger() => new Log(new StackFrame(1, false).GetMethod()?.DeclaringType);
}
