using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Play;

/// <summary>
/// A delay at millisecond precision: on Windows a one-shot multimedia timer (winmm) at the finest
/// period the system offers, since Task.Delay there follows the 15.6 ms system tick; elsewhere
/// Task.Delay, which already keeps to the millisecond.
/// </summary>
public static class PreciseTask
{
    private static readonly TimerCallback Callback = OnTimer;

    public static Task Delay(TimeSpan delay, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Task.FromCanceled(cancellationToken);
        }

        if (delay <= TimeSpan.Zero)
        {
            return Task.CompletedTask;
        }

        if (!OperatingSystem.IsWindows())
        {
            return Task.Delay(delay, cancellationToken);
        }

        var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        var state = GCHandle.Alloc(completion);
        var caps = new TimerCaps();
        timeGetDevCaps(ref caps, Marshal.SizeOf<TimerCaps>());
        var id = timeSetEvent((uint)Math.Max(1, delay.TotalMilliseconds), (uint)Math.Max(1, caps.PeriodMin), Callback,
            GCHandle.ToIntPtr(state), TimerMode.OneShot);
        if (id == 0)
        {
            state.Free();
            return Task.Delay(delay, cancellationToken);
        }

        // A timer killed before it fired never calls back, so its state is freed here instead.
        cancellationToken.Register(() =>
        {
            if (timeKillEvent(id) == MMRESULT.MMSYSERR_NOERROR)
            {
                state.Free();
                completion.TrySetCanceled(cancellationToken);
            }
        });

        return completion.Task;
    }

    private static void OnTimer(uint id, uint message, IntPtr user, IntPtr reserved1, IntPtr reserved2)
    {
        var state = GCHandle.FromIntPtr(user);
        var completion = (TaskCompletionSource)state.Target!;
        state.Free();
        completion.TrySetResult();
    }

    private delegate void TimerCallback(uint id, uint message, IntPtr user, IntPtr reserved1, IntPtr reserved2);

    [DllImport("winmm.dll")]
    private static extern MMRESULT timeGetDevCaps(ref TimerCaps caps, int size);

    [DllImport("winmm.dll")]
    private static extern uint timeSetEvent(uint delay, uint resolution, TimerCallback callback, IntPtr user, TimerMode mode);

    [DllImport("winmm.dll")]
    private static extern MMRESULT timeKillEvent(uint id);
}
