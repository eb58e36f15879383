/*
 * Throttles a joystick's Tick event: each raw tick is forwarded as JoystickTick, carrying the
 * joystick, only if at least TickPeriod (250 ms by default) has passed since the last forwarded
 * tick. Dispose detaches from the joystick.
 */
using System;
using TelreRex.Client.SDK.GamePad;

namespace TelreRex.Client.GamePad
{
    public class GamePadControlWrapper : IDisposable
    {
        private DateTime _lastTick;

        public event EventHandler<IJoystick> JoystickTick;

        private IJoystick Joystick { get; }
        public TimeSpan TickPeriod { get; set; } = TimeSpan.FromMilliseconds(250);

        public GamePadControlWrapper(IJoystick joystick)
        {
            Joystick = joystick ?? throw new ArgumentNullException(nameof(joystick));
            Joystick.Tick += JoystickOnTick;
        }

        private void JoystickOnTick(object sender, EventArgs e)
        {
            var now = DateTime.Now;

            // _lastTick starts at DateTime's minimum value, so the first tick always passes.
            if (now - _lastTick < TickPeriod)
            {
                return;
            }

            JoystickTick?.Invoke(this, Joystick);

            _lastTick = now;
        }

        public void Dispose()
        {
            Joystick.Tick -= JoystickOnTick;
        }
    }
}
