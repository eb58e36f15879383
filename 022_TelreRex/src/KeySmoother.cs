using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace TelreRex
{
    // Предназначен для устранения задержек, которые возможно вносились на сервере видеодневника.
    // Суть их в том, что кадры не попадают в лог сбоку друг от друга, а набираются в кучки в начале секунды с нахалтурненно назначенными ей таймингами.
    // На большом промежутке времени ровно посередине между позапрошлой и прошлой кучкой, то есть - ровно туда, куда сейчас нужно ставить новый кадр.
    // Но на маленьком промежутке времени это приводит к взрывным всплескам очень больших дельт между более-менее нормальными кадрами.
    // Очевидно, что на экране это очень видимо, так как мигание периодичности (примерно - раз в пять секунд) хватает за душу.
    // И до синхронизации с захваченными кадрами дело не доходит.
    // Поэтому мы делаем то, что должен был сделать сам сервер - распределяем кадры внутри кучек более-менее равномерно.
    // При этом очень важно не попасть в будущее, чтобы не дождаться парадоксов при стыках кучек и с настоящим.
    // Гарантируется, что события в потоке входят в промежуток времени продолжительностью Depth-секунды до текущего момента времени.
    // Поэтому отработан механизм сброса в случае выявления выхода за пределы этого промежутка.
    internal class KeySmoother : ISmoother
    {
        /// <summary>
        /// Basket for the current second, filled with the frames that follow it. Null before the
        /// first key frame and after Reset, so frames that arrive then are not counted.
        /// </summary>
        [CanBeNull]
        private SecondBasket _basket;
        /// <summary>
        /// Holds at most Depth closed baskets. When it is full, adding a basket drops the oldest
        /// one, so the statistics always cover the last Depth seconds.
        /// </summary>
        private readonly BasketCollection _baskets; // Находятся в порядке поступления
        public int Depth { get; }
        private DateTime _position = DateTime.MinValue;

        public KeySmoother()
        {
            // The window also bounds the allowed jump between key frames. A key frame more than 6
            // s after the current basket, or any key frame before it, makes AddFrame reset.
            Depth = 6; // Это стабильно разрезает пополам всплески ~5 секунд и сглажённые ими впадины между ними
            _baskets = new BasketCollection(Depth);
        }

        /// <summary>
        /// The frame is counted before the offset is computed, so this frame already affects its
        /// own correction. The result is added to the server timestamp. The keyIndex argument is
        /// not used here.
        /// </summary>
        public TimeSpan Process(DateTime timestamp, bool isKeyFrame, int keyIndex, int capturedFPS)
        {
            AddFrame(timestamp, isKeyFrame);

            return GetTimestampOffset(timestamp, capturedFPS);
        }

        private TimeSpan GetTimestampOffset(DateTime timestamp, int capturedFPS)
        {
            var c = GetCorrection(capturedFPS);

            // The position moves forward one frame period per call and is then pulled back into
            // the range from timestamp to timestamp + 2549 ms. This keeps the output from falling
            // behind the server time or running too far ahead of it.
            _position += c;
            FitPosition(ref _position, timestamp);

            return _position - timestamp;
        }

        private TimeSpan GetCorrection(int capturedFPS)
        {
            // Until one basket has closed, there are no statistics.
            if (!_baskets.IsRepresentative)
            {
                // The very first frame of a basket stays on its own timestamp.
                if (_basket == null || _basket.Total <= 1) return TimeSpan.Zero;

                // With no usable captured rate, 25 fps is assumed, which gives 40 ms per frame.
                var fps = capturedFPS > 0 ? capturedFPS : 25;
                return TimeSpan.FromMilliseconds(1000.0 / fps);
            }

            return _baskets.FramePeriod;
        }

        /// <summary>
        /// Clamps in whole milliseconds. A position 3000 ms ahead becomes timestamp + 2549 ms, and
        /// a position 5 ms behind becomes timestamp.
        /// </summary>
        private static void FitPosition(ref DateTime position, DateTime timestamp)
        {
            var diff = position - timestamp;
            var milliseconds = diff.Ticks / TimeSpan.TicksPerMillisecond;
            if (milliseconds < 0) // Прошлое: корректируем ближе к реальности
            {
                position = timestamp;
                return;
            }

            if (milliseconds > 2550) // Будущее: корректируем ближе к реальности 
            {
                position = timestamp.AddMilliseconds(2549);
            }
        }

        private void AddFrame(DateTime timestamp, bool isKeyFrame)
        {
            // A basket is closed only when a key frame arrives, so a long group of non-key frames
            // stays in one basket.
            if (isKeyFrame) // Создавать новую корзинку решением кадров достаточно лишь по ключевым кадрам
            {
                // Вперёд, на случай пропуска ключевых кадров тоже нужно двигаться
                while (_basket != null && (timestamp < _basket.Time || timestamp >= _basket.Time.AddSeconds(1)))
                {
                    // Each step closes the current basket and opens one a second later. A key
                    // frame 3 s after the basket closes three baskets, and the two seconds in
                    // between stay empty.
                    var diff = (timestamp - _basket.Time).Ticks;
                    if (diff < 0 || diff > Depth * TimeSpan.TicksPerSecond) // Приключилась перемотка - сбрасываемся
                    {
                        Reset();
                        break;
                    }

                    _baskets.Add(_basket);
                    _basket = new SecondBasket(_basket.Time.AddSeconds(1));
                }

                // This is true on the first key frame or right after a reset, and the output
                // position restarts at this timestamp.
                if (_basket == null)
                {
                    _basket = new SecondBasket(timestamp);
                    _position = timestamp;
                }
            }

            // Non-key frames are dropped while there is no basket.
            _basket?.AddFrame(isKeyFrame);
        }

        public void Reset()
        {
            _baskets.Clear();
            _position = DateTime.MinValue;
            _basket = null;
        }

        /// <summary>
        /// One second of stream, split into blocks, one block per key frame. Each block counts its
        /// key frame and the non-key frames after it.
        /// </summary>
        private class SecondBasket
        {
            public readonly DateTime Time;
            private readonly List<int> _blocks = new List<int>(); // Блок это ключевой кадр и все следующие за ним кадры

            public IReadOnlyList<int> Blocks => _blocks;

            public int Total
            {
                get
                {
                    var total = 0;
                    foreach (var block in _blocks)
                    {
                        total += block;
                    }

                    return total;
                }
            }

            public SecondBasket(DateTime time)
            {
                Time = time;
            }

            /// <summary>
            /// A non-key frame that arrives before any key frame in this basket has no block to
            /// join and is not counted.
            /// </summary>
            public void AddFrame(bool isKeyFrame)
            {
                if (isKeyFrame)
                {
                    _blocks.Add(1);
                    return;
                }

                if (_blocks.Count > 0)
                {
                    _blocks[_blocks.Count - 1]++;
                    return;
                }

                // Пока неизвестно, к какому ключевому кадру относится этот кадр, не запоминаем
            }
        }

        private class BasketCollection : ICollection<SecondBasket>
        {
            private readonly LinkedList<SecondBasket> _list = new LinkedList<SecondBasket>();

            public bool IsRepresentative { get; private set; }
            public TimeSpan KeyPeriod { get; private set; }
            public TimeSpan FramePeriod { get; private set; }

            public int Depth { get; }
            public int Count => _list.Count;
            public bool IsReadOnly { get; }

            /// <summary>
            /// IsReadOnly is never set, so it is always false.
            /// </summary>
            public BasketCollection(int depth)
            {
                Depth = depth;
            }

            public void Add(SecondBasket basket)
            {
                if (Count == Depth)
                {
                    _list.RemoveFirst();
                }

                _list.AddLast(basket);
                PrepareStats();
            }

            /// <summary>
            /// Statistics are rebuilt on every change. KeyPeriod is the window length in seconds
            /// divided by the number of blocks, and FramePeriod is KeyPeriod divided by the largest
            /// block. Example: 6 baskets with 12 blocks give 0.5 s; if the largest block is 25,
            /// FramePeriod is 20 ms.
            /// </summary>
            private void PrepareStats()
            {
                var total = 0;
                var sum = 0;
                // Starting max at 1 keeps the scale factor finite when every block is empty.
                var max = 1;
                foreach (var b in _list)
                {
                    foreach (var block in b.Blocks)
                    {
                        total++;
                        sum += block;

                        max = Math.Max(max, block);
                    }
                }

                if (Count > 0)
                {
                    IsRepresentative = true;
                    KeyPeriod = TimeSpan.FromSeconds((double)Count / total);
                    FramePeriod = Utils.TimeConverter.Scale(KeyPeriod, 1d / max);
                }
                else
                {
                    IsRepresentative = false;
                    KeyPeriod = TimeSpan.Zero;
                    FramePeriod = TimeSpan.Zero;
                }
            }

            public void Clear()
            {
                _list.Clear();
                PrepareStats();
            }

            public bool Contains(SecondBasket item) => _list.Contains(item);

            public void CopyTo(SecondBasket[] array, int arrayIndex) => _list.CopyTo(array, arrayIndex);

            public bool Remove(SecondBasket item)
            {
                var r = _list.Remove(item);
                PrepareStats();

                return r;
            }

            public IEnumerator<SecondBasket> GetEnumerator() => _list.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
