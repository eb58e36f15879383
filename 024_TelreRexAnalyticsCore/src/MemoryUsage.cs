/*
 * Thread-safe reference counter that runs a dispose callback when the count drops back to zero.
 */
using System;
using System.Threading;

namespace TelreRex.Analytics.Core
{
    public class MemoryUsage : IMemoryUsage
    {
        private readonly Action _onDispose;

        private int _useCounter;

        public MemoryUsage(Action onDispose)
        {
            _onDispose = onDispose;
        }

        public void AddRef()
        {
            Interlocked.Increment(ref _useCounter);
        }

        public void AddRef(int count)
        {
            Interlocked.Add(ref _useCounter, count);
        }

        public void Release()
        {
            // The counter starts at zero, so an owner must call AddRef before Release. The
            // callback runs only on the decrement that lands exactly on zero: after AddRef(2), the
            // second Release triggers it.
            if (Interlocked.Decrement(ref _useCounter) != 0) return;
            _onDispose.Invoke();
        }
    }
}
