using System;

namespace TelreRex.Play.Video;

/// <summary>
/// A pause flag that one thread sets and another reads while it loops.
/// </summary>
public sealed class SuspendableAsync : IDisposable
{
    private volatile bool _isSuspended;

    public bool IsSuspended => _isSuspended;

    public void Suspend()
    {
        _isSuspended = true;
    }

    public void Unsuspend()
    {
        _isSuspended = false;
    }

    /// <summary>
    /// Holds no resource: a disposed flag reads as it was left.
    /// </summary>
    public void Dispose()
    {
    }
}
