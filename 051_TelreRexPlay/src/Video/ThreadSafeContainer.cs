using System;
using System.Threading;

namespace TelreRex.Play.Video;

/// <summary>
/// One value guarded by a lock that Use takes and its result releases. The lock is a semaphore, so
/// it may be released on another thread than the one that took it, as after an await.
/// </summary>
public sealed class ThreadSafeContainer<T> : IDisposable
{
    private readonly SemaphoreSlim _lock = new(1, 1);
    private T _data;

    public IDisposable Use()
    {
        _lock.Wait();
        return new Releaser(_lock);
    }

    public T GetData()
    {
        return _data;
    }

    public void SetData(T data)
    {
        _data = data;
    }

    public void Dispose()
    {
        _lock.Dispose();
    }

    private sealed class Releaser(SemaphoreSlim semaphore) : IDisposable
    {
        public void Dispose()
        {
            semaphore.Release();
        }
    }
}
