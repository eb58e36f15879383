/*
 * Drives timer-based frame requests. For each channel in a timer mode it keeps a
 * System.Threading.Timer that sends a GetImageCommand through the supplied send delegate once per
 * period. SetMode is the only entry point and starts, replaces or stops the channel's timer. The
 * callback looks the channel up again, so a removed entry stops sending even if a tick is already
 * queued.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using JetBrains.Annotations;
using TelreRex.Messaging;

namespace TelreRex
{
    internal class FrameOnDemandService : IFrameOnDemandService
    {
        /// <summary>
        /// Per channel: the running timer, and the useFirstStream flag in effect when that timer
        /// was created.
        /// </summary>
        private readonly ConcurrentDictionary<int, Tuple<Timer, bool>> _timers =
            new ConcurrentDictionary<int, Tuple<Timer, bool>>();

        private readonly Action<ISerializableCommand> _send;

        public FrameOnDemandService([NotNull] Action<ISerializableCommand> send)
        {
            _send = send ?? throw new ArgumentNullException(nameof(send));
        }

        public void SetMode(int channelId, VideoStreamMode? mode, bool useFirstStream)
        {
            // A null mode or any non-timer mode stops requests for the channel.
            if (mode is not {IsOnTimerDemand: true})
            {
                RemoveTimerFor(channelId);
                return;
            }
            
            AddOrUpdateTimer(channelId, mode.Value.TimerPeriodSeconds, useFirstStream);
        }

        private void AddOrUpdateTimer(int channelId, int periodSeconds, bool useFirstStream)
        {
            // Replacing an entry disposes the old timer first, so two timers never run for one
            // channel. The first tick comes after one full period: a 5-second mode first sends at
            // 5 s, then every 5 s.
            _timers.AddOrUpdate(channelId,
                _ => new Tuple<Timer, bool>(
                    new Timer(OnTimeElapsed, channelId, TimeSpan.FromSeconds(periodSeconds),
                        TimeSpan.FromSeconds(periodSeconds)), useFirstStream), (_, old) =>
                {
                    old.Item1.Dispose();
                    return new Tuple<Timer, bool>(
                        new Timer(OnTimeElapsed, channelId, TimeSpan.FromSeconds(periodSeconds),
                            TimeSpan.FromSeconds(periodSeconds)), useFirstStream);
                });
        }

        private void RemoveTimerFor(int channelId)
        {
            if (_timers.TryRemove(channelId, out var timer))
            {
                timer.Item1.Dispose();
            }
        }

        private void OnTimeElapsed(object state)
        {
            // The timer state carries the channel ID, boxed when the timer was created.
            var channelId = (int) state;

            if (_timers.TryGetValue(channelId, out var timer))
            {
                var useFirstStream = timer.Item2;
                try
                {
                    // The command's stream flag is the inverse of useFirstStream. Send failures
                    // are caught so that no exception leaves the timer callback.
                    _send(new GetImageCommand(channelId, !useFirstStream));
                }
                catch (ServerDisconnectedException)
                {
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
