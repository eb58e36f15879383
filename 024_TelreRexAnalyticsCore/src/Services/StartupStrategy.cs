/*
 * Startup strategies that either return at once or block the calling thread for a set time.
 */
using System.Threading;

namespace TelreRex.Analytics.Core.Services;

public abstract class StartupStrategy
{
    /// <summary>
    /// Always returns the delayed strategy with its default of 3000 ms.
    /// </summary>
    public static StartupStrategy Create(IHardwareCapabilityService capabilityService)
    {
        return new DelayedStartupStrategy();
    }

    public abstract void Execute();
}

public class ImmediateStartupStrategy : StartupStrategy
{
    public override void Execute()
    {
        // Нет задержки
    }
}

public class DelayedStartupStrategy : StartupStrategy
{
    private readonly int _delayMs;

    public DelayedStartupStrategy(int delayMs = 3000)
    {
        _delayMs = delayMs;
    }

    public override void Execute()
    {
        Thread.Sleep(_delayMs);
    }
}
