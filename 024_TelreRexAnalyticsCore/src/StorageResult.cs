/*
 * Wraps a query result together with the disposable context that produced it, so the caller
 * releases both through one object. After Dispose, Items returns an empty array instead of the
 * wrapped sequence. Empty builds a result with no items over a no-op disposable.
 */
namespace TelreRex.Analytics.Core
{
    using System;
    using System.Collections.Generic;

    public class StorageResult<T> : IDisposable
    {
        /// <summary>
        /// Volatile, so a Dispose on one thread is seen by a later Items read on another thread.
        /// </summary>
        private volatile bool _isDisposed;

        public IEnumerable<T> Items
        {
            get
            {
                // Checked on each access only; a sequence taken before Dispose is still the
                // original reference.
                if (_isDisposed)
                    return Array.Empty<T>();
                return QueryResults;
            }
        }

        private IDisposable Context { get; }

        private IEnumerable<T> QueryResults { get; }

        public StorageResult(IDisposable context, IEnumerable<T> queryResults)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
            QueryResults = queryResults ?? throw new ArgumentNullException(nameof(queryResults));
        }

        public void Dispose()
        {
            // Repeat calls return here, so a single-threaded caller disposes the context at most
            // once.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            Context.Dispose();
        }

        public static StorageResult<T> Empty()
        {
            return new StorageResult<T>(new FakeDisposable(), Array.Empty<T>());
        }

#pragma warning disable MA0018 // Classes declaring IDisposable should also implement IDisposable through dependency injection
        /// <summary>
        /// Needed because the constructor rejects a null context.
        /// </summary>
        private class FakeDisposable : IDisposable
#pragma warning restore MA0018 // Classes declaring IDisposable should also implement IDisposable through dependency injection
        {
            public void Dispose()
            {
            }
        }
    }
}
