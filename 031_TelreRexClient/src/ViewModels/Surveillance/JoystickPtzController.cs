/*
 * Turns joystick ticks into PTZ session commands, sending a command only when the reduced
 * direction or zoom state changes. Each tick is handled as zoom first, then move. Axis offsets
 * from the centre are zeroed inside a dead zone, reduced to their signs, and looked up in fixed
 * tables. Leaving an active state calls Stop before the new command and resets the other
 * last-state field as well. Disabling or disposing stops any active motion once.
 */
using TelreRex.Client.GamePad;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.GamePad;

using System;

namespace TelreRex.Client.ViewModels.Surveillance
{
    internal class JoystickPtzController : IDisposable
    {
        /// <summary>
        /// Indexed by 1 + Math.Sign(offset), so -1 gives Out, 0 gives None and +1 gives In; the
        /// order must match GetZoom.
        /// </summary>
        private static readonly JoystickZoom[] Zooms = [JoystickZoom.Out, JoystickZoom.None, JoystickZoom.In];

        /// <summary>
        /// A 3x3 grid stored row by row: the sign of Y picks the row and the sign of X picks the
        /// column, so the centre, index 4, is X (no move). For example, x = +5 and y = -7 give row
        /// 0, column 2, index 2, which is NE.
        /// </summary>
        private static readonly JoystickMove[] Moves =
        [
            JoystickMove.NW,
            JoystickMove.N,
            JoystickMove.NE,
            JoystickMove.W,
            JoystickMove.X,
            JoystickMove.E,
            JoystickMove.SW,
            JoystickMove.S,
            JoystickMove.SE,
        ];

        private readonly GamePadControlWrapper _controlWrapper;

        /// <summary>
        /// The states last acted on; each tick is compared against them, so repeated identical
        /// ticks send nothing.
        /// </summary>
        private JoystickMove _lastAction = JoystickMove.X;
        private JoystickZoom _lastZoom = JoystickZoom.None;

        /// <summary>
        /// Raised just before each direction or zoom command, but not for Stop.
        /// </summary>
        public event EventHandler? OnPtzCommandSend;

        public JoystickPtzController(IPtzSession ptzSession, IJoystick joystick)
        {
            PtzSession = ptzSession ?? throw new ArgumentNullException(nameof(ptzSession));

            // The controller owns this wrapper and disposes it in Dispose.
            _controlWrapper = new GamePadControlWrapper(joystick);
            _controlWrapper.JoystickTick += OnJoystickTick;
        }

        /// <summary>
        /// While false, the next tick stops any active motion and sends nothing else.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        private IPtzSession PtzSession { get; }

        public void Dispose()
        {
            // Stops before unsubscribing, so a camera that is still moving gets a final Stop.
            StopAllIfNeed();

            _controlWrapper.JoystickTick -= OnJoystickTick;
            _controlWrapper.Dispose();
        }

        private void StopAllIfNeed()
        {
            // Stop is sent only when something is active; afterwards both fields are idle.
            if (_lastAction != JoystickMove.X || _lastZoom != JoystickZoom.None)
            {
                PtzSession.Stop();
                _lastAction = JoystickMove.X;
                _lastZoom = JoystickZoom.None;
            }
        }

        private void OnJoystickTick(object? sender, IJoystick joystick)
        {
            if (IsEnabled == false)
            {
                StopAllIfNeed();
                return;
            }

            // The order matters. If the stick is held N and zoom goes from In to None, the zoom
            // path calls Stop and sets _lastAction to X, so the move path then sends Up again.
            SendPtzZoomActionsByJoystick(joystick);
            SendPtzMoveActionsByJoystick(joystick);
        }

        private void SendPtzMoveActionsByJoystick(IJoystick joystick)
        {
            var joystickMove = GetCurrentMove(joystick);
            if (joystickMove != _lastAction)
            {
                // The previous direction is stopped first, and _lastZoom is reset because of that
                // Stop, so an active zoom is sent again on the next tick.
                if (_lastAction != JoystickMove.X)
                {
                    PtzSession.Stop();
                    _lastZoom = JoystickZoom.None;
                }

                ProcessJoystickMove(joystickMove);
            }

            _lastAction = joystickMove;
        }

        private void SendPtzZoomActionsByJoystick(IJoystick joystick)
        {
            var joystickZoom = GetCurrentZoom(joystick);
            if (joystickZoom != _lastZoom)
            {
                if (_lastZoom != JoystickZoom.None)
                {
                    PtzSession.Stop();
                    _lastAction = JoystickMove.X;
                }

                // For None this sends nothing, so releasing zoom only produces the Stop above.
                ProcessJoystickZoom(joystickZoom);
            }

            _lastZoom = joystickZoom;
        }

        private void Do(Action<IPtzSession> action)
        {
            RaisePtzCommandSend();
            action(PtzSession);
        }

        private void ProcessJoystickZoom(JoystickZoom joystickZoom)
        {
            switch (joystickZoom)
            {
                case JoystickZoom.In:
                    Do(x => x.ZoomIn());
                    break;
                case JoystickZoom.Out:
                    Do(x => x.ZoomOut());
                    break;
            }
        }

        private void ProcessJoystickMove(JoystickMove joystickMove)
        {
            // X has no case, so centring the stick sends no command beyond any Stop.
            switch (joystickMove)
            {
                case JoystickMove.N:
                    Do(x => x.Up());
                    break;
                case JoystickMove.NE:
                    Do(x => x.UpRight());
                    break;
                case JoystickMove.E:
                    Do(x => x.Right());
                    break;
                case JoystickMove.SE:
                    Do(x => x.DownRight());
                    break;
                case JoystickMove.S:
                    Do(x => x.Down());
                    break;
                case JoystickMove.SW:
                    Do(x => x.DownLeft());
                    break;
                case JoystickMove.W:
                    Do(x => x.Left());
                    break;
                case JoystickMove.NW:
                    Do(x => x.UpLeft());
                    break;
            }
        }

        private static JoystickZoom GetCurrentZoom(IJoystick joystick)
        {
            IntVector3 center;
            IntVector3 position;
            IntVector3 inaccuracy;
            // если джойстик имеет несколько осей для зума
            if (joystick.UseDifferentZoomAxis)
            {
                center = joystick.CenterPosition;
                position = joystick.Position;
                inaccuracy = joystick.InaccuracyPosition;
            }
            else
            {
                center = joystick.CenterRotation;
                position = joystick.Rotation;
                inaccuracy = joystick.InaccuracyRotation;
            }

            // Dead zone: with centre 100 and inaccuracy 5, position 104 gives 4 < 5, so 0 and
            // None; position 106 gives 6, so In.
            var zoomValue = position.Z - center.Z;
            var zValue = Math.Abs(zoomValue) < inaccuracy.Z ? 0 : zoomValue;
            return GetZoom(zValue);
        }

        private static JoystickMove GetCurrentMove(IJoystick joystick)
        {
            var center = joystick.CenterPosition;
            var position = joystick.Position;
            var inaccuracy = joystick.InaccuracyPosition;
            var xValue = position.X - center.X;
            var yValue = position.Y - center.Y;

            // Each axis is dead-zoned on its own, so with inaccuracy.X of 5, x = 3 becomes 0 and y
            // = -20 yields pure N.
            var isXInCenterBounds = Math.Abs(xValue) < inaccuracy.X;
            var isYInCenterBounds = Math.Abs(yValue) < inaccuracy.Y;
            var x = isXInCenterBounds ? 0 : xValue;
            var y = isYInCenterBounds ? 0 : yValue;
            return GetMove(x, y);
        }

        private static JoystickZoom GetZoom(int zoomValue)
        {
            // Only the sign is kept, so how far the stick is pushed never reaches the PTZ session.
            var xIndex = 1 + Math.Sign(zoomValue);
            return Zooms[xIndex];
        }

        private static JoystickMove GetMove(int xValue, int yValue)
        {
            var xIndex = 1 + Math.Sign(xValue);
            var yIndex = 1 + Math.Sign(yValue);
            return Moves[yIndex * 3 + xIndex];
        }

        private void RaisePtzCommandSend() => OnPtzCommandSend?.Invoke(this, EventArgs.Empty);

        private enum JoystickMove
        {
            NW,
            N,
            NE,
            W,
            X,
            E,
            SW,
            S,
            SE,
        }

        private enum JoystickZoom
        {
            Out,
            None,
            In,
        }
    }
}
