/*
 * Supplies random values for the demo event generators: identifiers, integers and times in ranges,
 * strings drawn from a character pattern, list elements, colours and rectangles normalised to the
 * unit square. All methods share one System.Random created with the object, and Random is not
 * thread-safe, so one RandomThings should not be called from several threads at once. Integer
 * ranges follow Random.Next, with min inclusive and max exclusive. The rectangle methods first
 * pick a size, then clamp the corner so that the rectangle fits inside [0,1] whenever its size is
 * at most 1.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo
{
    public class RandomThings
    {
        private readonly Random _rng = new Random();
        private const string Digits = "0123456789";
        private const string Latins = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        public Guid RandomID() => Guid.NewGuid();

        /// <summary>
        /// With the defaults the result is 0 to 100 inclusive, because max is exclusive. Next
        /// throws if min exceeds max.
        /// </summary>
        public int RandomPercent(int min = 0, int max = 101) => (_rng.Next(min, max));

        /// <summary>
        /// The default range is 0 to 4999 milliseconds.
        /// </summary>
        public TimeSpan RandomTimeSpan(int min = 0, int max = 5000) => TimeSpan.FromMilliseconds(_rng.Next(min, max));

        /// <summary>
        /// An empty pattern makes Next(0) return 0, and the indexer then throws.
        /// </summary>
        private char RandomChar(string pattern) => pattern[_rng.Next(pattern.Length)];

        /// <summary>
        /// This behaves the same as RandomElement. An empty list throws at the indexer.
        /// </summary>
        public T RandomItem<T>(IReadOnlyList<T> list) => list[_rng.Next(list.Count)];

        public string RandomNumberString(int count) => RandomString(count, Digits);

        public bool RandomBoolean() => _rng.NextDouble() < 0.5;
        /// <summary>
        /// The result lies in [min, max), since NextDouble never returns 1.
        /// </summary>
        public float RandomFloat(float min = 0.0f, float max = 1.0f) => min + ((float)_rng.NextDouble() * (max - min));

        /// <summary>
        /// Each position is drawn independently with equal weight per entry in pattern, so a
        /// character listed twice is twice as likely. A count of zero gives an empty string.
        /// </summary>
        public string RandomString(int count, string pattern = Latins)
        {
            var chars = new char[count];

            for (var i = 0; i < chars.Length; i++)
                chars[i] = RandomChar(pattern);

            return new string(chars);
        }

        [Obsolete("Prefer RandomElement<T>().")]
        public TEnum RandomEnumMember<TEnum>(bool excludeFirst = false) where TEnum : Enum
        {
            var enumValues = Enum.GetValues(typeof(TEnum));
            // GetValues orders members by value, so excludeFirst skips the lowest one. On an enum
            // with a single member, excludeFirst makes the index 1, which is out of range, and
            // GetValue throws.
            return (TEnum)enumValues.GetValue(_rng.Next(excludeFirst ? 1 : 0, enumValues.Length))!;
        }

        public T RandomElement<T>(IReadOnlyList<T> collection)
        {
            var i = _rng.Next(collection.Count);
            return collection[i];
        }


        /// <summary>
        ///     Random rectangle inside [0..1].
        /// </summary>
        public RectangleF RandomRect()
        {
            var width = (float)_rng.NextDouble();
            var height = (float)_rng.NextDouble();
            var x = (float)_rng.NextDouble();
            var y = (float)_rng.NextDouble();
            // Centring on x and then clamping keeps the corner in [0, 1 - width]. For example,
            // width 0.6 and x 0.9 give 0.6, which is clamped to 0.4, so the rectangle spans 0.4 to
            // 1.0.
            var normalizedX = Math.Min(Math.Max(0, x - width / 2.0f), 1.0f - width);
            var normalizedY = Math.Min(Math.Max(0, y - height / 2.0f), 1.0f - height);
            return new RectangleF(normalizedX, normalizedY, width, height);
        }


        /// <summary>
        ///     Random rectangle inside [0..1]
        /// </summary>
        public RectangleF RandomRect03()
        {
            var width = (float)_rng.NextDouble();
            var height = (float)_rng.NextDouble();
            var x = (float)_rng.NextDouble();
            var y = (float)_rng.NextDouble();
            var normalizedX = Math.Min(Math.Max(0, x - width / 2.0f), 1.0f - width);
            // The top edge is held at least 0.03 down unless height exceeds 0.97, where 1 - height
            // wins. For example, height 0.99 gives y 0.01.
            var normalizedY = Math.Min(Math.Max(0.03f, y - height / 2.0f), 1.0f - height);

            return new RectangleF(normalizedX, normalizedY, width, height);
        }

        public RectangleF RandomRect(float deltaX, float deltaY, float deltaWidth, float deltaHeight, float startWidth,
            float startHeight)
        {
            var width = (float)_rng.NextDouble() * deltaWidth + startWidth;
            var height = (float)_rng.NextDouble() * deltaHeight + startHeight;
            // The centre falls in a band of width deltaX around 0.5, so deltaX 0.2 gives centres
            // from 0.4 to 0.6. The width runs from startWidth up to startWidth plus deltaWidth.
            var x = (float)_rng.NextDouble() * deltaX + (1 - deltaX) / 2;
            var y = (float)_rng.NextDouble() * deltaY + (1 - deltaY) / 2;
            // If width exceeds 1, the upper bound 1 - width is negative, and so is the returned x.
            var normalizedX = Math.Min(Math.Max(0, x - width / 2.0f), 1.0f - width);
            var normalizedY = Math.Min(Math.Max(0, y - height / 2.0f), 1.0f - height);
            return new RectangleF(normalizedX, normalizedY, width, height);
        }

        /// <summary>
        ///     Random rectangle inside [0..1]
        /// </summary>
        public RectangleF RandomAspectRect(float aspectRatio)
        {
            float width;
            float height;
            // The longer side is drawn in [0,1) and the other side is derived from it. For
            // example, aspect 2 with width 0.8 gives height 0.4.
            if (aspectRatio >= 1.0f)
            {
                // Ширина больше высоты
                width = (float)_rng.NextDouble();
                height = width / aspectRatio;
            }
            else
            {
                // Высота больше ширины или равна ей
                height = (float)_rng.NextDouble();
                width = height * aspectRatio;
            }

            // Случайная позиция
            float x = (float)_rng.NextDouble();
            float y = (float)_rng.NextDouble();

            // Корректировка, чтобы прямоугольник не выходил за пределы [0, 1]
            float normalizedX = Math.Min(Math.Max(0, x - width / 2.0f), 1.0f - width);
            float normalizedY = Math.Min(Math.Max(0, y - height / 2.0f), 1.0f - height);

            return new RectangleF(normalizedX, normalizedY, width, height);
        }


        public Color RandomColor(byte alpha = 255)
        {
            // The three random bytes become red, green and blue; only alpha comes from the caller.
            var bytes = new byte[3];
            _rng.NextBytes(bytes);
            return Color.FromArgb(alpha, bytes[0], bytes[1], bytes[2]);
        }
    }
}
