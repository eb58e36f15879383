/*
 * Extends WPF's per-frame CompositionTarget.Rendering callback with three things: a Rendering
 * event that skips repeated frame times, a task that completes after each finished render, and
 * DoAfter, which runs an action on a rendering tick once a delay has passed. The WPF hook stays
 * attached while the event has subscribers, and the static constructor adds a permanent empty
 * subscriber, so in practice it stays attached. WaitRendered is fed by a reflection hook on the
 * dispatcher's media context. Subscribers, pending actions and the last frame time are all guarded
 * by one lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace TelreRex.Play.Rendering
{
  public static class CompositionTargetEx
  {
    public static event EventHandler<RenderingEventArgs> Rendering
    {
      add
      {
        // The real WPF handler is attached only for the first subscriber and detached when the
        // last one leaves.
        lock (SyncRoot)
        {
          if (FrameUpdating == null)
            CompositionTarget.Rendering += CompositionTarget_Rendering;

          FrameUpdating += value;
        }
      }
      remove
      {
        lock (SyncRoot)
        {
          FrameUpdating -= value;

          if (FrameUpdating == null)
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
        }
      }
    }

    static CompositionTargetEx()
    {
      // Binds to the dispatcher of whichever thread first touches this class, so that thread
      // should be the UI thread.
      var dispatcher = Dispatcher.CurrentDispatcher;
      dispatcher.BeginInvoke(new Action(() =>
      {
        // A no-op subscriber keeps CompositionTarget.Rendering hooked, so DoAfter actions are
        // checked on every frame even when nothing else listens.
        Rendering += (s, e) => { };

      }));
      var mediaContextType = typeof (CompositionTarget).Assembly.GetType("System.Windows.Media.MediaContext");
      var from = mediaContextType.GetMethod("From", BindingFlags.NonPublic | BindingFlags.Static);
      var mediaContextInstance = from.Invoke(null, new object[] { dispatcher });
      var eventInfo = mediaContextInstance.GetType().GetEvent("RenderComplete", BindingFlags.NonPublic | BindingFlags.Instance);
      var addMethod = eventInfo.GetAddMethod(true);
      addMethod.Invoke(mediaContextInstance, new object[] { new EventHandler(CompositionTarget_Rendered) });
    }

    #region Static methods

    private static void CompositionTarget_Rendering(object sender, EventArgs e)
    {
      lock (SyncRoot)
      {
        var args = (RenderingEventArgs)e;

        TimeSpan delta = args.RenderingTime - _last;
        // WPF can raise Rendering more than once with the same frame time, and those repeats are
        // skipped.
        if (delta == TimeSpan.Zero)
          return;

        _last = args.RenderingTime;
        FrameUpdating?.Invoke(sender, args);

        // Walks by index and steps i back after each removal so no entry is skipped; the actions
        // run while the lock is held.
        for (int i = 0; i < Actions.Count; i++)
        {
          var action = Actions[i];
          if (action.Task.IsCanceled)
          {
            Actions.RemoveAt(i);
            i--;
            continue;
          }
          if (action.ItIsTime(delta))
          {
            action.Do();
            Actions.RemoveAt(i);
            i--;
          }
        }
      }
    }

    private static void CompositionTarget_Rendered(object sender, EventArgs e)
    {
      // Swapping in a fresh source before completing the old one means each WaitRendered caller
      // resumes after the next completed render, and later callers wait for the render after that.
      var current = Interlocked.Exchange(ref _rendered, new TaskCompletionSource<bool>());
      current.TrySetResult(true);
    }

    #endregion

    #region Methods

    public static Task WaitRendered()
    {
      return _rendered.Task;
    }

    public static Task DoAfter(TimeSpan timeSpan, Action action, CancellationToken cancellationToken)
    {
      lock (SyncRoot)
      {
        var operation = new PendingOperation(timeSpan, action, cancellationToken);
        Actions.Add(operation);
        return operation.Task;
      }
    }

    #endregion

    #region Event handling

    private static event EventHandler<RenderingEventArgs> FrameUpdating;

    #endregion

    #region  Nested types

    private class PendingOperation
    {
      #region Properties

      private TimeSpan Interval { get; }
      private Action Action { get; }
      public Task Task => _tcs.Task;

      #endregion

      public PendingOperation(TimeSpan interval, Action action, CancellationToken cancellationToken)
      {
        Interval = interval;
        Action = action;
        _tcs = new TaskCompletionSource<int>();
        _tokenRegistration = cancellationToken.Register(() => { _tcs.TrySetCanceled(cancellationToken); });
      }

      #region Methods

      public bool ItIsTime(TimeSpan delta)
      {
        // Fires on the frame nearest the target time: with a 100 ms interval and 16 ms frames, it
        // fires once 92 ms have passed.
        return _stopwatch.ElapsedMilliseconds >= Interval.TotalMilliseconds - delta.TotalMilliseconds / 2d;
      }

      public void Do()
      {
        Action.Invoke();
        _tcs.TrySetResult(0);
        _tokenRegistration.Dispose();
      }

      #endregion

      #region Fields

      private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

      private readonly CancellationTokenRegistration _tokenRegistration;
      private readonly TaskCompletionSource<int> _tcs;

      #endregion
    }

    #endregion

    #region Fields

    private static TimeSpan _last = TimeSpan.Zero;
    private static readonly object SyncRoot = new ();

    [NotNull]
    private static  TaskCompletionSource<bool> _rendered = new();

    private static readonly List<PendingOperation> Actions = new List<PendingOperation>(128);

    #endregion
  }
}
