/*
 * Disposing an instance disposes the shared GuardantUpdate.Instance object.
 */
using System;

namespace GuardantShared;

public class GuardantUpdateLifetime : IDisposable
{
    public void Dispose()
    {
        GuardantUpdate.Instance.Dispose();
    }
}
