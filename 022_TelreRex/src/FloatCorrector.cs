/*
 * Corrects the server timestamps of a video stream by returning, for each frame, an offset to add
 * to its server time so that frames get evenly spaced times. Process is called once per frame in
 * stream order. Key frames are placed a number of frame periods after the corrected time of the
 * last delta frame, or, when only key frames arrive, by a measured key-frame rate. Delta frames
 * are placed whole periods after their key frame's corrected time. Group sizes, the last corrected
 * times and smoothed rates persist between calls, and Reset sets _first so that the next call
 * starts over.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex
{
    // Эволюционная корректировка времени. Работает по ключевым кадрам.
    class FloatCorrector : ISmoother
    {
        private bool _first = true;
        /// <summary>
        /// Key index of the previous key frame; the jump to the next one decides between
        /// re-initialising and smoothing.
        /// </summary>
        private int _lastKeyIndex;
        /// <summary>
        /// Key index seen by the previous delta frame, used to tell whether a delta frame still
        /// belongs to the same group.
        /// </summary>
        private int _lastFrameKeyIndex;
        /// <summary>
        /// Zero-based position of the current delta frame in its group; the frame lands
        /// _packetIndex + 1 periods after the key time.
        /// </summary>
        private int _packetIndex;
        /// <summary>
        /// Corrected time of the last key frame, DateTime.MinValue until one is timed.
        /// </summary>
        private DateTime _lastKeyTime;
        /// <summary>
        /// Raw server time of the last key frame, used to measure key intervals in key-only mode.
        /// </summary>
        private DateTime _lastOrigKeyTime;
        /// <summary>
        /// Corrected time of the last delta frame, the base for placing the next key frame.
        /// </summary>
        private DateTime _lastFrameTime;
        private double _fps;
        /// <summary>
        /// Largest key index jump seen; a larger jump re-runs the initial correction and raises
        /// this limit.
        /// </summary>
        private int _keyFramesIndexesMaxDiff = 1;
        /// <summary>
        /// Delta frames counted since the last key frame.
        /// </summary>
        private int _gov;
        /// <summary>
        /// Delta counts of up to the five latest groups; 5 here is only the initial capacity.
        /// </summary>
        private readonly Queue<int> _govs = new Queue<int>(5);
        private int _trustedgov;
        private bool _keyonly;
        /// <summary>
        /// Key frames that arrived with no time advance, counted into the next rate measurement.
        /// </summary>
        private int _keygov;
        /// <summary>
        /// Smoothed key-frame rate for key-only mode; 0 means not yet measured.
        /// </summary>
        private double _keyfps;

        /// <summary>
        /// Сброс
        /// </summary>
        public void Reset()
        {
            _first = true;
            _lastKeyIndex = 0;
            _lastFrameKeyIndex = 0;
            _packetIndex = 0;
            _lastKeyTime = DateTime.MinValue;
            _lastFrameTime = DateTime.MinValue;
            _fps = 0;
            _gov = 0;
            _govs.Clear();
            _trustedgov = 0;
            _keyonly = false;
            _keygov = 0;
            _keyfps = 0;
        }

        /// <summary>
        /// Корректировка времени
        /// </summary>
        /// <param name="timestamp">Время сервера</param>
        /// <param name="isKeyFrame">Ключевой кадр или нет</param>
        /// <param name="keyIndex">Индекс ключевого кадра</param>
        /// <param name="capturedFPS">Частота кадров потока с камеры</param>
        public TimeSpan Process(DateTime timestamp, bool isKeyFrame, int keyIndex, int capturedFPS)
        {
            var timeOffset = TimeSpan.Zero;
            // A missing or non-positive camera rate falls back to 25 frames per second.
            var fps = capturedFPS > 0 ? capturedFPS : 25;

            if (_first)
            {
                _first = false;
                _lastKeyIndex = keyIndex;
                _lastFrameKeyIndex = keyIndex;
                _packetIndex = 0;
                _fps = fps;
                _trustedgov = 0;
                _gov = 0;
                _keyonly = false;
                _keyfps = 0;

                if (isKeyFrame)
                {
                    // InitialCorrection receives the raw capturedFPS, so a rate of 0 gives 10 ms
                    // here rather than the 25 fps default.
                    timeOffset = InitialCorrection(timestamp, capturedFPS);
                }
            }
            else
            {
                if (isKeyFrame)
                {
                    // Обработка очередного ключевого кадра
                    _govs.Enqueue(_gov);
                    while (_govs.Count > 5)
                    {
                        _govs.Dequeue();
                    }

                    _trustedgov = 0;
                    if (_govs.Count > 0)
                    {
                        // The queue holds at least the count just added, so this is the largest of
                        // the recent groups; for example, 24, 25 and 20 give 25.
                        _trustedgov = _govs.Max();
                    }

                    var diff = keyIndex - _lastKeyIndex;
                    // A jump past the largest one seen so far (1 at start) is treated as a
                    // discontinuity: the initial correction is used, and both rates restart.
                    if (diff > _keyFramesIndexesMaxDiff)
                    {
                        // Классическая корректировка по индексу
                        timeOffset = InitialCorrection(timestamp, capturedFPS);
                        _keyFramesIndexesMaxDiff = diff;
                        _fps = fps;
                        _keyfps = 0;
                    }
                    else
                    {
                        var frames = 1;
                        if (_trustedgov == 0)
                        {
                            if (_gov == 0)
                            {
                                // Есть только ключевые кадры
                                _keyonly = true;
                            }
                        }
                        else
                        {
                            // A group shorter than expected puts the key frame the missing number
                            // of periods after the last delta frame; for example, 25 expected and
                            // 22 received give 3.
                            var корр = _trustedgov - _gov;
                            if (корр > 0)
                            {
                                frames = корр;
                            }
                        }

                        if (_keyonly)
                        {
                            var dgov = timestamp - _lastOrigKeyTime;
                            var gov = 1;
                            if (dgov.TotalMilliseconds > 0)
                            {
                                // Есть изменения
                                _keygov += gov;
                                // Key frames with equal timestamps pile up in _keygov, so two
                                // repeats at T and then one at T + 1 s give 3 / 1 = 3 frames per
                                // second.
                                var newKeyFps = _keygov / dgov.TotalSeconds;
                                if (_keyfps == 0)
                                {
                                    _keyfps = newKeyFps;
                                }
                                else
                                {
                                    // Equal blend of the old and new key rate; for example, 4 and
                                    // 2 give 3.
                                    _keyfps = SmoothFPS(_keyfps, newKeyFps, 0.5);
                                }

                                _keygov = 0;
                            }
                            else
                            {
                                _keygov += gov;
                            }

                            if (_keyfps == 0)
                            {
                                _keyfps = fps;
                            }

                            // In key-only mode the key frame lands one key period after the
                            // previous corrected key time.
                            timeOffset = TimeOffset(_lastKeyTime, gov, _keyfps, timestamp);
                        }
                        else
                        {
                            // The offset equals _lastFrameTime plus frames × 1000 / _fps ms, minus
                            // timestamp; at 25 fps with 3 frames, that is 120 ms past the last
                            // delta frame.
                            timeOffset = TimeOffset(_lastFrameTime, frames, _fps, timestamp);
                        }

                        // The rate moves 10% toward the camera rate at each key frame; for
                        // example, 25 toward 30 gives 25.5.
                        _fps = SmoothFPS(_fps, fps, 0.1);
                    }

                    _lastKeyIndex = keyIndex;
                }
                else
                {
                    _keyonly = false;

                    // Delta frames with an unchanged key index count up, and a new key index
                    // restarts the count at 0.
                    if (_lastFrameKeyIndex == keyIndex)
                    {
                        _packetIndex++;
                    }
                    else
                    {
                        _packetIndex = 0;
                    }

                    // Without a timed key frame there is no base, so the server time is kept;
                    // otherwise, at 25 fps, the third delta frame lands 120 ms after the key.
                    timeOffset = _lastKeyTime == DateTime.MinValue
                        ? TimeSpan.Zero
                        : TimeOffset(_lastKeyTime, _packetIndex + 1, _fps, timestamp);
                    _lastFrameKeyIndex = keyIndex;
                }
            }

            if (isKeyFrame)
            {
                _lastOrigKeyTime = timestamp;
                _lastKeyTime = timestamp + timeOffset;

                var rc = (_lastKeyTime - timestamp).TotalSeconds;
                // When the key frame's offset exceeds one second either way, the rate in use is
                // nudged; a positive offset raises the rate, so spacing shrinks and later times
                // drift back toward server time.
                if (Math.Abs(rc) > 1.0)
                {
                    if (_keyonly)
                    {
                        _keyfps = FPSTimeCorrection(_keyfps, 20.0, rc, 0.5);
                    }
                    else
                    {
                        _fps = FPSTimeCorrection(_fps, 20.0, rc, 0.5);
                    }
                }

                // A key frame starts a new group, so its delta count restarts.
                _gov = 0;
            }
            else
            {
                // Delta frames set the base for the next key frame and add to the group size.
                _lastFrameTime = timestamp + timeOffset;
                _gov++;
            }

            return timeOffset;
        }

        private static bool TimePrecise(DateTime timestamp)
        {
            // True for a timestamp with no fraction of a second, such as 12:00:05.000 but not
            // 12:00:05.040.
            return timestamp.Ticks % TimeSpan.TicksPerSecond == 0;
        }

        private static TimeSpan InitialCorrection(DateTime timestamp, int capturedFPS)
        {
            // A shift of one frame period is applied only on whole-second times; integer division
            // makes 30 fps give 33 ms.
            if (TimePrecise(timestamp))
            {
                if (capturedFPS == 0)
                {
                    capturedFPS = 100;
                }

                return TimeSpan.FromMilliseconds(1000 / capturedFPS);
            }

            return TimeSpan.Zero;
        }

        private static double SmoothFPS(double fps, double newfps, double a)
        {
            // Exponential smoothing that keeps (1 − a) of the old rate and takes a of the new one.
            return fps * (1 - a) + newfps * a;
        }

        private static DateTime NextTime(DateTime last, int frames, double fps)
        {
            return last + TimeSpan.FromMilliseconds(frames * 1000 / fps);
        }

        private static TimeSpan TimeOffset(DateTime last, int frames, double fps, DateTime stime)
        {
            return NextTime(last, frames, fps) - stime;
        }

        private static double FPSTimeCorrection(double fps, double reffps, double outrun, double dfps)
        {
            // The correction scales with fps / reffps, so 25 fps, a 2 s offset and dfps 0.5 give
            // 25 + 1.25 × 2 × 0.5 = 26.25, and a result at or below 0 becomes 1.
            var nfps = fps + (fps / reffps) * outrun * dfps;
            if (nfps <= 0)
            {
                nfps = 1;
            }

            return nfps;
        }
    }
}
