/*
 * Keeps one real analytics-event subscription per camera marker and forwards incoming events to
 * manual subscriptions held in a dictionary shared with its owner. _sources lists the tracked
 * channels, and several of them may share a marker. _realSubscriptions holds the single
 * distributor subscription for each marker. The real subscription is disposed only when the last
 * tracked channel with its marker is removed. Both collections are guarded by a private lock,
 * while the shared targets dictionary is guarded by the lock object the owner passes in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.SDK.Exceptions;

namespace TelreRex.Client.Models.Analytics
{
    /// <summary>
    /// Handles notifications from cameras' own analytics sources.
    /// </summary>
    internal class CamerasOwnAnalyticsEventSource : IDisposable
    {
        /// <summary>
        /// OnEvent casts every key to ManualEventSubscription, so the owner must only store keys of
        /// that type.
        /// </summary>
        private readonly IDictionary<IEventSubscription, AnalyticsSubscription> _targets;
        private readonly object _targetsSyncRoot;
        private readonly List<TrackedAnalyticsChannel> _sources = new();
        private readonly Dictionary<Marker, IEventSubscription> _realSubscriptions = new();
        private readonly object _sourcesSyncRoot = new();

        public CamerasOwnAnalyticsEventSource(IDictionary<IEventSubscription, AnalyticsSubscription> targets,
            object targetsSyncRoot)
        {
            _targets = targets;
            _targetsSyncRoot = targetsSyncRoot;
        }

        /// <summary>
        /// Reconciles one channel with its connection state. A connected, untracked channel is
        /// subscribed and a disconnected, tracked one is unsubscribed. Otherwise nothing happens,
        /// so repeated calls with an unchanged state have no effect.
        /// </summary>
        public void CheckSubscription(TrackedAnalyticsChannel trackedChannel)
        {
            // The targets lock is taken first, in the same order as the owner's calls to
            // Subscribe and Unsubscribe, because ShowSources takes it under the sources lock.
            lock (_targetsSyncRoot)
            lock (_sourcesSyncRoot)
            {
                if (trackedChannel.IsConnected)
                {
                    if (!_sources.Contains(trackedChannel))
                    {
                        Subscribe(trackedChannel);
                    }
                }
                else if (_sources.Contains(trackedChannel))
                {
                    Unsubscribe(trackedChannel);
                }
            }
        }

        /// <summary>
        /// The batch variants take only the sources lock around the per-channel work.
        /// </summary>
        public void Subscribe(TrackedAnalyticsChannel[] addedChannels)
        {
            lock (_sourcesSyncRoot)
            {
                foreach (var channel in addedChannels)
                {
                    Subscribe(channel);
                }
            }
        }

        public void Unsubscribe(TrackedAnalyticsChannel[] removedChannels)
        {
            lock (_sourcesSyncRoot)
            {
                foreach (var channel in removedChannels)
                {
                    Unsubscribe(channel);
                }
            }
        }

        private void Subscribe(TrackedAnalyticsChannel trackedChannel)
        {
            // A channel already tracked is not added a second time.
            if (_sources.Contains(trackedChannel))
            {
                ShowSources();
                return;
            }

            // A channel with no Channel or no distributor is not tracked at all, so a later
            // CheckSubscription call retries it.
            var eventDistributor = trackedChannel.Channel?.GetEventDistributor();
            if (eventDistributor == null)
            {
                return;
            }

            // Tracked before the real subscription exists, so the marker counts as in use even
            // when another channel already holds that subscription.
            _sources.Add(trackedChannel);

            // Another tracked channel with the same marker already owns the distributor
            // subscription, and it is shared rather than duplicated.
            if (_realSubscriptions.ContainsKey(trackedChannel.Marker))
            {
                ShowSources();
                return;
            }

            IEventSubscription subscription;
            try
            {
                // Subscribes to the AnalyticsEvent base type only; narrowing by concrete type
                // happens per target in OnEvent.
                subscription =
                    eventDistributor.SubscribeTo(new[] { typeof(AnalyticsEvent) });
            }
            catch (ServerDisconnectedException)
            {
                // When the server is disconnected, the channel stays in _sources with no entry in
                // _realSubscriptions, so a later Unsubscribe for it stops at the TryGetValue
                // check.
                return;
            }

            subscription.NewEvent += OnEvent;
            _realSubscriptions.Add(trackedChannel.Marker, subscription);

            ShowSources();
        }

        private void ShowSources()
        {
            lock (_targetsSyncRoot)
            {
                var count = _targets.Count;
                foreach (var pair in _targets)
                {
                    var analyzeData = pair.Value.AnalyzeData;
                    foreach (var channel in analyzeData.AnalyticsChannels)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Example: channels A and B both carry marker M. Removing A leaves B in _sources, so the
        /// subscription for M is kept. Removing B afterwards finds no channel left with M and
        /// disposes it.
        /// </summary>
        private void Unsubscribe(TrackedAnalyticsChannel trackedChannel)
        {
            if (!_sources.Remove(trackedChannel))
            {
                ShowSources();
                return;
            }

            if (_sources.Any(x => x.Marker == trackedChannel.Marker))
            {
                ShowSources();
                return;
            }

            if (!_realSubscriptions.TryGetValue(trackedChannel.Marker, out var subscription))
            {
                ShowSources();
                return;
            }

            _realSubscriptions.Remove(trackedChannel.Marker);

            // Detached before disposing, so no event from this subscription reaches OnEvent during
            // or after disposal.
            subscription.NewEvent -= OnEvent;
            subscription.Dispose();

            ShowSources();
        }

        /// <summary>
        /// Releases every real subscription and empties both collections, but leaves the shared
        /// targets dictionary to its owner.
        /// </summary>
        public void Dispose()
        {
            lock (_sourcesSyncRoot)
            {
                foreach (var eventSubscription in _realSubscriptions.Values)
                {
                    eventSubscription.NewEvent -= OnEvent;
                    eventSubscription.Dispose();
                }

                _sources.Clear();
                _realSubscriptions.Clear();
            }
        }

        /// <summary>
        /// Runs under the targets lock, so the target dictionary cannot change while an event is
        /// being fanned out.
        /// </summary>
        private void OnEvent(object sender, MarkerEvent channelEvent)
        {
            lock (_targetsSyncRoot)
            {
                foreach (var pair in _targets)
                {
                    var analyzeData = pair.Value.AnalyzeData;

                    var eventType = channelEvent.GetType();
                    // Compares exact types, not assignability, so a target listing a base event
                    // class does not receive its subclasses.
                    if (!analyzeData.EventCamerasTypes.Any(type => type == eventType))
                    {
                        continue;
                    }

                    // A target receives the event only if one of its analytics channels has the
                    // event's source marker.
                    if (!analyzeData.AnalyticsChannels.Any(c => c.Marker == channelEvent.Source))
                    {
                        continue;
                    }

                    ((ManualEventSubscription)pair.Key).RaiseEvent(sender, channelEvent);
                }
            }
        }
    }
}
