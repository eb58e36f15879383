using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Play.Video;

/// <summary>
/// Extens time synchronizer functionality.
/// </summary>
public static class TimeSynchronizerEx
{
    /// <summary>
		///This method calls <see cref="ITimeSynchronizer{T}.GetWaitTime(T)"/>,<br/>
		///gets result of this calling as waiting time<br/>
		///and uses <see cref="PreciseTask"/> delay as task for waiting.<br/>
		///<br/>
		///See also <see cref="NeedWait{T}"/>.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Task WaitForAsync<T>(this ITimeSynchronizer<T> synchronizer, T element, CancellationToken cancellationToken)
    {
        // GetWaitTime runs when the call is made, so any state it changes moves forward even if
        // the delay is later cancelled.
        return PreciseTask.Delay(synchronizer.GetWaitTime(element), cancellationToken);
    }

    /// <summary>
    /// Returns is <see cref="ITimeSynchronizer{T}.GetWaitTime(T)"/> bigger then <see cref="TimeSpan.Zero"/>
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool NeedWait<T>(this ITimeSynchronizer<T> synchronizer, T element)
    {
        // This calls GetWaitTime, which can move a stateful synchronizer's clock, so it is not a
        // side-effect-free query.
        return synchronizer.GetWaitTime(element) > TimeSpan.Zero;
    }
}
