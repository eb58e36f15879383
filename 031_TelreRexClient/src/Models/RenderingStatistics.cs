/*
 * Measures the WPF composition frame rate. Each distinct rendering time reported by
 * CompositionTarget.Rendering increments a counter. Once per second, a dispatcher timer resets the
 * counter to zero and publishes the old count as CompositionFPS. Start attaches the handler on the
 * constructing thread's dispatcher and starts the timer, and Stop reverses both.
 */
using System;
using System.Threading;
using System.Windows.Media;
using System.Windows.Threading;

using Catel.Windows.Threading;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    public class RenderingStatistics : NotifyObject
    {
        int _compositionCounter;
        TimeSpan _prev;
        readonly DispatcherTimer _timer;
        int _compositionFPS;

        private Dispatcher Dispatcher
        {
            get;
        }

        public int CompositionFPS
        {
            get => _compositionFPS;
            private set => SetProperty(ref _compositionFPS, value);
        }

        public RenderingStatistics()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;

            _timer = new DispatcherTimer(
                TimeSpan.FromSeconds(1), DispatcherPriority.Render, OnTimer, Dispatcher);
        }

        public void Start()
        {
            Dispatcher.InvokeIfRequired(() =>
            {
                CompositionTarget.Rendering += CompositionTarget_Rendering;
            });

            _timer.Start();
        }

        void OnTimer(object? sender, EventArgs e)
        {
            // Exchange reads and zeroes the counter in one step, so no increment between the read
            // and the reset is lost.
            var compCounter = Interlocked.Exchange(ref _compositionCounter, 0);
            CompositionFPS = compCounter;
        }

        void CompositionTarget_Rendering(object? sender, EventArgs e)
        {
            var renderingTime = ((RenderingEventArgs)e).RenderingTime;
            // Rendering can fire more than once per frame with the same RenderingTime; skipping
            // repeats counts each frame once, so two events at the same time add 1.
            if (renderingTime == _prev)
            {
                return;
            }
            _prev = renderingTime;
            Interlocked.Increment(ref _compositionCounter);
        }

        public void Stop()
        {
            _timer.Stop();

            Dispatcher.InvokeIfRequired(() =>
            {
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
            });
        }
    }
}
