/*
 * Allocates a block of unmanaged memory owned by a SafeHandle and reports its size to the GC as
 * memory pressure. A shared counter tracks live blocks and their total bytes. When more than 50
 * blocks are live and over a second has passed since the counter was created or last forced a
 * collection, it runs a full collection and waits for finalizers, so unreferenced blocks get
 * released.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace TelreRex.Analytics.Core
{
    public class GcInstanceCounter
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private int _totalSize;
        private int _instanceCounter;

        public void Increment(int size)
        {
            Interlocked.Add(ref _totalSize, size);
            if (Interlocked.Increment(ref _instanceCounter) > 50
                && _stopwatch.ElapsedMilliseconds > 1000)
            {
                _stopwatch.Restart();

                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        public void Decrement(int size)
        {
            Interlocked.Decrement(ref _instanceCounter);
            Interlocked.Add(ref _totalSize, -size);
        }
    }

    public class UnmanagedArray : SafeHandleZeroOrMinusOneIsInvalid
    {
        private static readonly GcInstanceCounter InstanceCounter = new GcInstanceCounter();

        public int Size { get; }

        public UnmanagedArray(int size)
            : base(true)
        {
            // Zero or negative sizes are rejected before any counting or allocation.
            if (size <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(size));
            }

            Size = size;
            InstanceCounter.Increment(Size);
            SetHandle(Marshal.AllocHGlobal(Size));
            GC.AddMemoryPressure(Size);
        }

        /// <summary>
        /// Undoes each constructor step: the count, the memory and the GC pressure.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            InstanceCounter.Decrement(Size);
            Marshal.FreeHGlobal(handle);
            GC.RemoveMemoryPressure(Size);
            return true;
        }
    }
}
