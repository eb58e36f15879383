using System;

namespace GuardantShared;

/// <summary>
/// The one instance that the process shares; GuardantUpdateLifetime ends it.
/// </summary>
public sealed class GuardantUpdate : IDisposable
{
    public static GuardantUpdate Instance { get; } = new GuardantUpdate();

    private GuardantUpdate()
    {
    }

    public void Dispose()
    {
    }
}
