namespace TelreRex.Utils;

/// <summary>
/// A flag that is either enabled or suspended; each change reports whether the state was already
/// the requested one.
/// </summary>
internal sealed class Suspendable
{
    private int _suspended;

    public bool IsSuspended => Volatile.Read(ref _suspended) != 0;

    public void Suspend(out bool alreadySuspended) => alreadySuspended = Interlocked.Exchange(ref _suspended, 1) != 0;

    public void Enable(out bool changed) => changed = Interlocked.Exchange(ref _suspended, 0) != 0;
}
