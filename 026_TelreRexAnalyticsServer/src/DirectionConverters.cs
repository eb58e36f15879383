/*
 * Translates movement directions between the client SDK and the analytics SDK in both directions,
 * as extension methods. The client side uses a family of `MoveDirection` subtypes, matched by
 * type. The analytics side uses the `MovingDirection` enum, and each value maps to a shared
 * `Directions` instance.
 */
using System.Runtime.CompilerServices;
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer
{
    public static class DirectionConverters
    {
        /// <summary>
        /// The type patterns never match null, so a null argument falls through to the final
        /// `return null`.
        /// </summary>
        public static MovingDirection? Convert(this MoveDirection requestDirection)
        {
            switch (requestDirection)
            {
                case BackwardMoveDirection _:
                    return MovingDirection.Backward;
                case DownMoveDirection _:
                    return MovingDirection.Down;
                case LeftMoveDirection _:
                    return MovingDirection.Left;
                case RightMoveDirection _:
                    return MovingDirection.Right;
                case TowardMoveDirection _:
                    return MovingDirection.Toward;
                case UnknownMoveDirection _:
                    return MovingDirection.Unknown;
                case UpMoveDirection _:
                    return MovingDirection.Up;
            }

            // Reached for null, or for a `MoveDirection` subtype not listed above. Callers get "no
            // direction", which differs from `MovingDirection.Unknown`.
            return null;
        }

        /// <summary>
        /// Any enum value outside the six named cases, including `Unknown` itself, becomes
        /// `Directions.Unknown`.
        /// </summary>
        public static MoveDirection Convert(this MovingDirection direction) =>
            direction switch
            {
                MovingDirection.Backward => Directions.Backward,
                MovingDirection.Down => Directions.Down,
                MovingDirection.Left => Directions.Left,
                MovingDirection.Right => Directions.Right,
                MovingDirection.Up => Directions.Up,
                MovingDirection.Toward => Directions.Toward,
                _ => Directions.Unknown
            };
    }
}
