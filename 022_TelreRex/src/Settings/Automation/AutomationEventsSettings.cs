/*
 * Holds a server's list of automation events as typed settings objects, fetched from and written
 * back to a TelreRexServer. CreateAsync sends GetEventListCommand and waits for the first
 * EventListMessage. The internal constructor decodes that message's raw AutomationEvent entries,
 * and each raw entry becomes zero, one or several settings. ApplyAsync turns the settings back
 * into AutomationEvent entries, sends them with SetEventListCommand, and returns a new snapshot
 * decoded from what it sent. Decoding problems are not thrown; they go to the IReporter given at
 * construction, which each snapshot and its clones keep.
 */
using TelreRex.Messaging;
using TelreRex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelreRex.Settings.Automation
{
    public class AutomationEventsSettings : SettingsSnapshot<AutomationEventsSettings>, IEquatable<AutomationEventsSettings>
    {
        /// <summary>
        /// Receives the entries that decoding drops: an event type outside the handled set, or an
        /// exception thrown while building settings, each reported with the raw entry's fields.
        /// </summary>
        public interface IReporter
        {
            void ReportUndefinedEventType(int eventType, int address, int argument, int macrosId, EventBehavior behavior, int access);

            void ReportSettingsCreationError(Exception exception, int eventType, int address, int argument, int macrosId, EventBehavior behavior, int access);
        }

        readonly IReporter _reporter;

        public List<EventSettings> Events { get; }

        public AutomationEventsSettings(IEnumerable<EventSettings> eventsSettings, IReporter reporter)
        {
            _reporter = reporter;
            // Copies the sequence into a new list, so later changes to the caller's collection do
            // not reach Events.
            Events = new(eventsSettings);
        }

        internal AutomationEventsSettings(IEnumerable<AutomationEvent> eventsList, IReporter reporter)
        {
            _reporter = reporter;
            // Entries that fail to decode contribute nothing, so Events can be shorter than the
            // raw list, or longer when a GPIO entry expands.
            Events = eventsList.SelectMany(Decode).ToList();
        }

        private IEnumerable<EventSettings> Decode(AutomationEvent @event)
        {
            try
            {
                switch (@event.EventType)
                {
                    case EventType.Alarm:
                    case EventType.Motion:
                    case EventType.SignalLost:
                    case EventType.SignalRestore:
                    case EventType.Analitics:
                        return [CameraEventSettings.CreateFrom(@event)];
                    case EventType.Timer:
                        return [TimerEventSettings.CreateFrom(@event)];
                    case EventType.User:
                        return [UserEventSettings.CreateFrom(@event)];
                    case EventType.IPCamGPIO:
                        // One raw GPIO entry becomes one CameraPinEventSettings for each pin index
                        // from 0 to 15 whose source mask overlaps Argument. If the masks of pins 2
                        // and 5 match, two settings come back; if no mask matches, none do.
                        return Enumerable.Range(0, 16).Where(i => (@event.Argument & CameraPinEventSettings.GetSourceMask(i)) != 0).Select(i => CameraPinEventSettings.CreateFrom(@event, i)).ToArray();
                    // These types are recognized but produce no settings and are not reported.
                    case EventType.None:
                    case EventType.Vers:
                    case EventType.Contact:
                    case EventType.Adam:
                        break;
                    default:
                        _reporter.ReportUndefinedEventType((int)@event.EventType, @event.Address, @event.Argument, @event.MacrosID, @event.Behavior, @event.Access);
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failing CreateFrom is reported and only that entry is skipped, instead of
                // aborting the whole decode.
                _reporter.ReportSettingsCreationError(ex, (int)@event.EventType, @event.Address, @event.Argument, @event.MacrosID, @event.Behavior, @event.Access);
            }

            return Array.Empty<EventSettings>();
        }

        public static async Task<AutomationEventsSettings> CreateAsync(TelreRexServer server, IReporter reporter, System.Threading.CancellationToken cancellationToken)
        {
            // Throws before subscribing or sending anything when the connection lacks control
            // rights.
            if (!server.CanControl)
            {
                throw new ControlPermissionException();
            }

            var tcs = new TaskCompletionSource<AutomationEventsSettings>();
            // Ties the token to the completion source; the returned registration is disposed when
            // the method returns.
            await using var _ = cancellationToken.TrySetCanceled(tcs);

            void OnNewServerMessage(object sender, TelreRexMessage msg)
            {
                if (msg is EventListMessage plainSettingsMsg)
                {
                    // Only the first EventListMessage completes the task, because TrySetResult
                    // ignores later calls; other message types are passed over.
                    tcs.TrySetResult(new(plainSettingsMsg.EventList, reporter));
                }
            }

            void OnServerDisconnected(object sender, DisconnectedEventArgs e)
            {
                tcs.TrySetException(new ServerDisconnectedException());
            }
            // Handlers are attached before the request is sent, so a fast reply or disconnect
            // cannot be missed. The finally block detaches them whether the wait ends with a
            // result, an exception or cancellation.
            server.NewServerMessage += OnNewServerMessage;
            server.Disconnected += OnServerDisconnected;
            try
            {
                server.SendRequest(new GetEventListCommand());
                return await tcs.Task.ConfigureAwait(false);
            }
            finally
            {
                server.NewServerMessage -= OnNewServerMessage;
                server.Disconnected -= OnServerDisconnected;
            }
        }

        #region IEquatable<AutomationEventsSettings> Members

        public bool Equals(AutomationEventsSettings other)
        {
            if (other == null)
                return false;
            // Events are compared in order using each element's Equals, so the same settings in
            // another order count as different.
            if (!Events.SequenceEqual(other.Events))
                return false;
            return true;
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requires the exact runtime type, so an instance of a derived type never equals a
            // base instance through this overload.
            if (obj.GetType() != GetType())
                return false;
            return Equals((AutomationEventsSettings)obj);
        }
        #endregion

        internal override Task<AutomationEventsSettings> ApplyAsync(TelreRexServer server, System.Threading.CancellationToken cancellationToken)
        {
            var allEvents = new List<AutomationEvent>();

            foreach (var eventSetting in Events)
            {
                if (eventSetting is CameraPinEventSettings cameraPinEvent)
                {
                    // Before a pin setting is converted, it is passed through CompositeWith with
                    // every earlier converted event it reports it can composite with. Those
                    // earlier events stay in the list.
                    foreach (var sameCameraEvent in allEvents.Where(x => cameraPinEvent.CanCompositeWith(x)))
                    {
                        cameraPinEvent.CompositeWith(sameCameraEvent);
                    }
                }
                allEvents.Add(eventSetting.ToAutomationEvent());
            }
            server.SendRequest(new SetEventListCommand(allEvents));
            // The returned snapshot is decoded from the list just sent, not read back from the
            // server, so it reflects what was requested.
            return Task.FromResult(new AutomationEventsSettings(allEvents, _reporter));
        }

        /// <summary>
        /// Each setting is cloned, so edits to the copy leave this snapshot's entries unchanged;
        /// the reporter is shared.
        /// </summary>
        public AutomationEventsSettings Clone() => new AutomationEventsSettings(Events.Select(item => item.Clone()), _reporter);
    }

    /// <summary>
    /// Immutable pairing of a macro name with its numeric id.
    /// </summary>
    public class MacroDescriptor
    {
        public string Name { get; }
        public int Id { get; }
        public MacroDescriptor(string name, int id)
        {
            (Name, Id) = (name, id);
        }
    }
}
