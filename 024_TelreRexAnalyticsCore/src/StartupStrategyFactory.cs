/*
 * Chooses a startup step from the hardware. Non-ARM machines do nothing. ARM machines block the
 * calling thread, for 10 seconds by default.
 */
namespace TelreRex.Analytics.Core;

public abstract class StartupStrategy
{
    public abstract void Execute();

    public static StartupStrategy Create(IHardwareCapabilityService capabilityService)
    {
        if (!capabilityService.IsArm)
            return new ImmediateStartupStrategy();

        return new DelayedStartupStrategy();
    }
}

public class ImmediateStartupStrategy : StartupStrategy
{
    public override void Execute()
    {
    }
}

public class DelayedStartupStrategy : StartupStrategy
{

    private readonly int _delayMs;
    public DelayedStartupStrategy(int delayMs = 10000) => _delayMs = delayMs;

    /// <summary>
    /// Thread.Sleep blocks the caller synchronously for the whole delay.
    /// </summary>
    public override void Execute() => Thread.Sleep(_delayMs);
}
