/*
 * Simulates pan, tilt and zoom by driving an IZoomPosition from a WPF DispatcherTimer instead of
 * sending commands to a device. Each movement or zoom command stores a single repeat action and
 * starts the timer. Every tick invokes that action again until Stop clears it, which also stops
 * the timer. A new command therefore replaces the running one, and motion continues until Stop or
 * Dispose is called. Pan and tilt steps are scaled by the PanTiltSpeed user preference.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Threading;

using JetBrains.Annotations;

using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    internal class VirtualPtzSession
        : IPtzSession,
          IPtzPanTilt,
          IPtzZoom,
          IPtzPreposition,
          IPtzFocus,
          IPtzAutoPan
    {
        [NotNull]
        public Marker SourceMarker { get; }

        [NotNull]
        public IDiagnostic Diagnostic { get; }

        private readonly DispatcherTimer _dispatcherTimer;
        /// <summary>
        /// One static instance is shared by all sessions and is reported as
        /// IPtzSession.DefaultUserPreferences. The setter replaces the reference and never modifies
        /// this object.
        /// </summary>
        private static readonly PtzUserPreferences DefaultUserPreferences = new PtzUserPreferences(50, 50, false);
        private PtzUserPreferences _ptzUserPreferences;

        [NotNull]
        public PtzUserPreferences PtzUserPreferences
        {
            get => _ptzUserPreferences;
            // Rejecting null lets SetMoveAction read PanTiltSpeed without a null check.
            set => _ptzUserPreferences = value
                                         ?? throw new ArgumentNullException(nameof(value), @"User preferences should not be null!");
        }

        [NotNull]
        PtzUserPreferences IPtzSession.DefaultUserPreferences => DefaultUserPreferences;

        [NotNull]
        private IZoomPosition Position { get; }

        public bool IsHorizontalPanSupported { get; }
        /// <summary>
        /// Vertical pan and zoom support are read from Position on every access, not cached.
        /// </summary>
        public bool IsVerticalPanSupported => Position.IsVerticalPanSupported;
        public bool IsZoomSupported => Position.IsZoomSupported;

        public VirtualPtzSession([NotNull] Marker sourceMarker, [NotNull] IZoomPosition position)
        {
            SourceMarker = sourceMarker ?? throw new ArgumentNullException(nameof(sourceMarker));
            Position = position ?? throw new ArgumentNullException(nameof(position));
            Diagnostic = new ErrorsContainer();
            _ptzUserPreferences = DefaultUserPreferences;
            // The view can always be moved sideways inside the frame.
            IsHorizontalPanSupported = true;
            // A DispatcherTimer raises Tick on the dispatcher of the thread that created it, so
            // Position is driven from that thread.
            _dispatcherTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(40) };
            _dispatcherTimer.Tick += OnTick;
        }

        private void OnTick(object sender, EventArgs e)
        {
            // _action is null while idle. A tick that is already queued when Stop runs does
            // nothing.
            _action?.Invoke();
        }

        public void ZoomIn()
        {
            // The zoom step repeats on every tick until Stop or another command replaces it.
            SetTimerAction(() => Position.ZoomIn());
        }

        public void ZoomOut()
        {
            SetTimerAction(() => Position.ZoomOut());
        }

        public Task PanTiltAsync(float x, float y)
        {
            // The returned task is already complete, but the motion keeps running on the timer
            // after it returns.
            SetMoveAction(x, y);
            return Task.CompletedTask;
        }

        public void Left()
        {
            SetMoveAction(-1, 0);
        }

        public void Right()
        {
            SetMoveAction(1, 0);
        }

        public void Up()
        {
            // Negative y means up and positive y means down, as used by all the diagonal variants.
            SetMoveAction(0, -1);
        }

        public void Down()
        {
            SetMoveAction(0, 1);
        }

        public void UpLeft()
        {
            SetMoveAction(-1, -1);
        }

        public void UpRight()
        {
            SetMoveAction(1, -1);
        }

        public void DownLeft()
        {
            SetMoveAction(-1, 1);
        }

        public void DownRight()
        {
            SetMoveAction(1, 1);
        }

        private void SetMoveAction(double x, double y)
        {
            // Example: PanTiltSpeed 50 gives speed 0.5, so Right moves Position by 1 × 0.5 / 30 ≈
            // 0.0167 on x and 0 on y per tick.
            var speed = PtzUserPreferences.PanTiltSpeed / 100.0;
            // with timer call each 33 ms we have 30 calls per second
            var prefX = (x * speed) / 30;
            var prefY = (y * speed) / 30;
            // prefX and prefY are captured now, so a preference change during a move takes effect
            // only on the next command.
            SetTimerAction(() => Position.Move(prefX, prefY));
        }

        private void SetTimerAction(Action action)
        {
            // There is a single action slot: storing before starting the timer means the next tick
            // already runs the new action.
            _action = action;

            if (action is null)
                _dispatcherTimer.Stop();
            else
                _dispatcherTimer.Start();
        }

        public void Stop()
        {
            SetTimerAction(null);
        }

        public void Dispose()
        {
            // Stop clears the action. Removing the Tick handler drops the timer's reference back
            // to this session.
            Stop();
            _dispatcherTimer.Tick -= OnTick;
            _dispatcherTimer.Stop();
        }

        [NotNull]
        public PositionDescriptions PositionDescriptions { get; }

        public void GoToPosition(int position)
        {
        }

        public bool IsFocusSupported { get; }

        public void FocusIn()
        {
        }

        public void FocusOut()
        {
        }

        public bool IsAutoPanSupported { get; }

        public void StartAutoPan()
        {
        }

        public void StopAutoPan()
        {
        }

        public bool IsPrepositionListSupported { get; }

        public Task<IReadOnlyList<PrepositionDescription>> GetPrepositionsListAsync()
        {
            // Throws synchronously instead of returning a faulted task, so the exception surfaces
            // at the call itself.
            throw new NotSupportedException();
        }

        /// <summary>
        /// The repeat action that the timer runs on each tick. Null means no motion is active.
        /// </summary>
        private Action _action;
    }
}
