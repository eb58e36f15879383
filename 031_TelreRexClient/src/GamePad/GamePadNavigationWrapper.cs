/*
 * Turns the joystick's Tick events into four direction events, raised through the given dispatcher
 * at Input priority. On each tick it compares Position with CenterPosition on each axis and treats
 * offsets below InaccuracyPosition as centered. After any raise, ticks are ignored until
 * RaisePeriod has passed. The constructor subscribes to Tick and Dispose unsubscribes.
 */
using System;
using System.Windows.Threading;
using Catel.Windows.Threading;
using TelreRex.Client.SDK.GamePad;

namespace TelreRex.Client.GamePad;

/// <summary>
/// Обертка над <see cref="IJoystick"/>, которая заменяет событие Tick на набор событий навигации.
/// </summary>
public class GamePadNavigationWrapper : IDisposable
{
    public event EventHandler NavigateToRight;
    public event EventHandler NavigateToLeft;
    public event EventHandler NavigateToUp;
    public event EventHandler NavigateToDown;
    public TimeSpan RaisePeriod { get; set; } = TimeSpan.FromMilliseconds(500);
    /// <summary>
    /// MinValue makes sure the first tick is never throttled.
    /// </summary>
    private DateTime _lastRaisingTime = DateTime.MinValue;

    private IJoystick Joystick { get; }
    private Dispatcher Dispatcher { get; }

    public GamePadNavigationWrapper(IJoystick joystick, Dispatcher dispatcher)
    {
        Joystick = joystick ?? throw new ArgumentNullException(nameof(joystick));
        Dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
        Joystick.Tick += OnTick;
    }

    private void OnTick(object sender, EventArgs e)
    {
        var now = DateTime.Now;
        if (now - _lastRaisingTime < RaisePeriod) // не выдаём события слишком часто
        {
            return;
        }

        var centerPosition = Joystick.CenterPosition;
        var position = Joystick.Position;
        var inaccuracyPosition = Joystick.InaccuracyPosition;

        // Dead zone example: with center X 100 and inaccuracy 10, position 108 gives an offset of
        // 8, which counts as centered, while 115 counts as right. The comparison is strict, so an
        // offset of exactly 10 counts as movement.
        var isEqualX = Math.Abs(position.X - centerPosition.X) < inaccuracyPosition.X;
        var isEqualY = Math.Abs(position.Y - centerPosition.Y) < inaccuracyPosition.Y;

        bool isNavigateToRight = isEqualX == false && position.X > centerPosition.X;
        bool isNavigateToLeft = isEqualX == false && position.X < centerPosition.X;
        // A smaller Y means up, so the Y axis grows downward.
        bool isNavigateToUp = isEqualY == false && position.Y < centerPosition.Y;
        bool isNavigateToDown = isEqualY == false && position.Y > centerPosition.Y;

        // A diagonal deflection raises one horizontal and one vertical event in the same tick.
        if (isNavigateToRight)
        {
            Dispatcher.InvokeIfRequired(() =>
                NavigateToRight?.Invoke(this, EventArgs.Empty), DispatcherPriority.Input);
        }

        if (isNavigateToLeft)
        {
            Dispatcher.InvokeIfRequired(() =>
                NavigateToLeft?.Invoke(this, EventArgs.Empty), DispatcherPriority.Input);
        }

        if (isNavigateToUp)
        {
            Dispatcher.InvokeIfRequired(() =>
                NavigateToUp?.Invoke(this, EventArgs.Empty), DispatcherPriority.Input);
        }

        if (isNavigateToDown)
        {
            Dispatcher.InvokeIfRequired(() =>
                NavigateToDown?.Invoke(this, EventArgs.Empty), DispatcherPriority.Input);
        }

        // The timestamp moves only when an event was raised, so a centered stick never starts the
        // throttle.
        if (isNavigateToRight || isNavigateToLeft || isNavigateToDown || isNavigateToUp)
        {
            _lastRaisingTime = now;
        }
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Joystick.Tick -= OnTick;
    }
}
