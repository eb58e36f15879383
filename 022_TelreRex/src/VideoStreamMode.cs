/*
 * Encodes a video delivery mode in one integer: 0 is all frames, -1 key frames only, -2 on user
 * demand, and any positive value a timer mode with that period in seconds. Instances come only
 * from the three static fields, from CreateOnTimerDemand, or from default, which is AllFrames
 * because its value is 0. Equality and hashing use that integer, and Compose merges two modes into
 * one.
 */
using System;

namespace TelreRex
{
    public struct VideoStreamMode : IEquatable<VideoStreamMode>
    {
        public static readonly VideoStreamMode AllFrames = new VideoStreamMode(0);
        public static readonly VideoStreamMode KeyFramesOnly = new VideoStreamMode(-1);
        public static readonly VideoStreamMode OnUserDemand = new VideoStreamMode(-2);

        public bool IsOnDemandMode => IsOnUserDemand || IsOnTimerDemand;

        public bool IsOnSubscribeMode => IsAllFrames || IsKeyFramesOnly;
        
        public bool IsAllFrames => _internalValue == 0;

        public bool IsKeyFramesOnly => _internalValue == -1;
        
        public bool IsOnUserDemand => _internalValue == -2;
        
        public bool IsOnTimerDemand => _internalValue > 0;

        /// <summary>
        /// Returns the raw value for every mode, so it is a period only when IsOnTimerDemand is
        /// true; for KeyFramesOnly it returns -1.
        /// </summary>
        public int TimerPeriodSeconds => _internalValue;

        private readonly int _internalValue;

        public static VideoStreamMode CreateOnTimerDemand(int seconds)
        {
            // Zero and negative values are rejected because they would equal AllFrames or the
            // other fixed modes.
            if (seconds <= 0)
                throw new ArgumentException("'seconds' should be above zero", nameof(seconds));

            return new VideoStreamMode(seconds);
        }

        private VideoStreamMode(int internalValue)
        {
            _internalValue = internalValue;
        }

        public bool Equals(VideoStreamMode other)
        {
            return _internalValue == other._internalValue;
        }

        public override bool Equals(object obj)
        {
            if (obj is VideoStreamMode mode)
            {
                return Equals(mode);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return _internalValue;
        }

        public static bool operator ==(VideoStreamMode m1, VideoStreamMode m2)
        {
            return m1.Equals(m2);
        }

        public static bool operator !=(VideoStreamMode m1, VideoStreamMode m2)
        {
            return !(m1 == m2);
        }
        
        /// <summary>
        /// The result depends on argument order. AllFrames as mode1 always gives AllFrames, and
        /// OnUserDemand as mode1 gives mode2. Timers of 10 and 5 seconds give a 5-second timer. A
        /// 10-second timer with KeyFramesOnly gives KeyFramesOnly, and KeyFramesOnly with a timer
        /// stays KeyFramesOnly.
        /// </summary>
        public static VideoStreamMode Compose(VideoStreamMode mode1, VideoStreamMode mode2)
        {
            if (mode1.IsAllFrames)
            {
                return AllFrames;
            }

            if (mode1.IsOnUserDemand)
            {
                return mode2;
            }

            if (mode1.IsOnTimerDemand)
            {
                if (mode2.IsOnUserDemand)
                {
                    return mode1;
                }

                if (mode2.IsOnTimerDemand)
                {
                    // The shorter period wins, which means more frequent frames.
                    return CreateOnTimerDemand(Math.Min(mode1.TimerPeriodSeconds, mode2.TimerPeriodSeconds));
                }

                return mode2;
            }

            // KeyFramesOnly modes

            if (mode2.IsAllFrames)
            {
                return AllFrames;
            }

            // Reached only when mode1 is KeyFramesOnly and mode2 is anything other than AllFrames.
            return mode1;   
        }
    }
}
