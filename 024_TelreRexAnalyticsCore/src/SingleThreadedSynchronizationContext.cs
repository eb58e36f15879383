/*
 * Runs queued delegates serially on one dedicated long-running thread. Invoke and InvokeAsync
 * write a delegate into a bounded channel, signal the event, then block the caller until the
 * result or exception arrives. RunContext wakes on that event, or after one second, and drains the
 * channel. For async work, continuations are posted through QueueContext and re-enqueued, so they
 * resume on the same thread.
 */
using System.Threading.Channels;

namespace TelreRex.Analytics.Core;

/// <summary>
/// Обеспечивает работу всех вызовов в одном потоке
/// </summary>
public sealed class SingleThreadedSynchronizationContext : IDisposable {
    private readonly CancellationTokenSource _lifetime = new();
    /// <summary>
    /// With a capacity of 4, further writes wait until the worker reads an item.
    /// </summary>
    private readonly Channel<Action> _queue = Channel.CreateBounded<Action>(4);
    private readonly Task _task;
    private readonly ManualResetEventSlim _newActionEvent = new();

    public SingleThreadedSynchronizationContext() =>
        _task = Task.Factory.StartNew(RunContext, TaskCreationOptions.LongRunning);

    public void Dispose() {
        _queue.Writer.TryComplete();
        _lifetime.Cancel();
        _task.Wait();
        _lifetime.Dispose();
        _newActionEvent.Dispose();
    }

    public TResult? Invoke<TResult, TArg>(Func<TArg, TResult> func, TArg arg = default) {
        var tcs = new TaskCompletionSource<TResult?>();
        var value = _queue.Writer.WriteAsync(() => {
            try {
                tcs.TrySetResult(func.Invoke(arg));
            }
            catch (Exception ex) {
                tcs.TrySetException(ex);
            }
        }, _lifetime.Token);
        // The signal is sent before waiting on the write, so a full queue is drained and a pending
        // write can then finish.
        _newActionEvent.Set();
        value.AsTask().Wait(_lifetime.Token);
        // Wait rethrows an exception from func wrapped in AggregateException; if Dispose cancels
        // first, it throws OperationCanceledException instead.
        tcs.Task.Wait(_lifetime.Token);
        return tcs.Task.Result;
    }

    public TResult? InvokeAsync<TResult, TArg>(Func<TArg, Task<TResult?>> func, TArg arg = default) {
        var tcs = new TaskCompletionSource<TResult?>();
        // Wrap installs QueueContext while the delegate runs, so awaits inside func resume through
        // Post onto this thread.
        var value = _queue.Writer.WriteAsync(new QueueContext(this).Wrap(async () => {
            try {
                tcs.TrySetResult(await func(arg));
            }
            catch (Exception ex) {
                tcs.TrySetException(ex);
            }
        }), _lifetime.Token);
        _newActionEvent.Set();
        value.AsTask().Wait(_lifetime.Token);
        tcs.Task.Wait(_lifetime.Token);
        return tcs.Task.Result;
    }

    private void RunContext() {
        Action? action;
        while (!_lifetime.IsCancellationRequested) {
            try {
                _newActionEvent.Wait(1000, _lifetime.Token);
            }
            catch (OperationCanceledException) {
                return;
            }

            // Reset happens before draining, so a Set from a write made during the drain is not
            // lost.
            _newActionEvent.Reset();
            while (!_lifetime.IsCancellationRequested && _queue.Reader.TryRead(out action)) {
                action();
            }
        }
    }

    /// <summary>
    /// Fire-and-forget write used by Post; shutdown exceptions are swallowed, which drops that
    /// continuation.
    /// </summary>
    private async void Enqueue(Action action) {
        try {
            await _queue.Writer.WriteAsync(action, _lifetime.Token).ConfigureAwait(false);
            _newActionEvent.Set();
        }
        catch (OperationCanceledException) { }
        catch (ChannelClosedException) { }
        catch (ObjectDisposedException) { }
    }

    private sealed class QueueContext : SynchronizationContext {
        private readonly SingleThreadedSynchronizationContext _owner;

        public QueueContext(SingleThreadedSynchronizationContext owner) => _owner = owner;

        public Action Wrap(Action action) => () => {
            var previous = Current;
            SetSynchronizationContext(this);
            try {
                action();
            }
            finally {
                SetSynchronizationContext(previous);
            }
        };

        public override void Post(SendOrPostCallback d, object? state) => _owner.Enqueue(Wrap(() => d(state)));

        /// <summary>
        /// Returning itself keeps flowed copies posting to the same owner queue.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;
    }
}
