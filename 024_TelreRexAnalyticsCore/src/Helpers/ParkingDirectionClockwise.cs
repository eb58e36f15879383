/*
 * Decides whether two movement directions match, and can optionally treat neighbours on an
 * eight-step compass ring as matching.
 */
using TelreRex.Analytics.Core.Types;
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.Helpers
{
    public static class ParkingDirectionClockwise
    {
        /// <summary>
        /// The order forms a clockwise ring, and the first and last entries are neighbours through
        /// wraparound.
        /// </summary>
        private static List<MovingDirection> Directions = new List<MovingDirection>
            { MovingDirection.Backward, MovingDirection.RightTop, MovingDirection.Right,
                MovingDirection.RightBottom, MovingDirection.Toward, MovingDirection.LeftBottom,
                MovingDirection.Left, MovingDirection.LeftTop
            };

        /// <summary>
        /// Throws ArgumentException for a direction that is not in the ring.
        /// </summary>
        private static int GetDirectionIndex(MovingDirection direction)
        {
            var i = Directions.IndexOf(direction);
            if (i == -1)
                throw new ArgumentException($"Направление {direction} не найдено в списке");

            return i;
        }

        /// <summary>
        /// Nulls become Unknown, so two nulls or two Unknowns match, but Unknown never matches a
        /// known direction.
        /// </summary>
        public static bool IsRelatedOrSameDirection(MovingDirection? now, MovingDirection? direct, bool useRelatedDirections)
        {
            now ??= MovingDirection.Unknown;
            direct ??= MovingDirection.Unknown;

            if (direct == now)
                return true;

            if (now == MovingDirection.Unknown || direct == MovingDirection.Unknown)
                return false;

            if (!useRelatedDirections)
                return false;

            int indexOfNow = GetDirectionIndex(now.Value);
            int indexOfRelated = GetDirectionIndex(direct.Value);

            // Neighbours differ by 1, or by 7 across the wrap. Backward at index 0 and LeftTop at
            // index 7 give a distance of 7, so they match.
            int distance = Math.Abs(indexOfNow - indexOfRelated);
            return distance == 1 || distance == Directions.Count - 1 || distance == 0;
        }
    }
}
