/*
 * Exposes a server's automation events and macros as typed collections and lets a caller raise
 * user events. The list methods check the connection, await the raw list from AutomationHelper,
 * then wrap each entry; events are filtered by access level first.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Messaging;

namespace TelreRex
{
    public class TelreRexAutomation
    {
        public TelreRexServer Server { get; }

        public TelreRexAutomation([NotNull] TelreRexServer server)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));
        }

        public async Task<AutomationEventCollection> GetAllEventsAsync(CancellationToken cancellationToken)
        {
            Server.EnsureConnected();
            var result = await Server.GetAllEventsAsync(cancellationToken).ConfigureAwait(false);
            // Keeps only events whose Access, as an AccessLevel, does not exceed the server's
            // AccessLevel, then wraps each by type.
            return new AutomationEventCollection(result.Where(x => Server.AccessLevel >= new TelreRex.Enterprise.Domain.Shared.Security.AccessLevel(x.Access))
                .Select(EventFactory));
        }

        public async Task<AutomationMacrosCollection> GetAllMacrosAsync(CancellationToken cancellationToken)
        {
            Server.EnsureConnected();
            var list = await Server.GetAllMacrosAsync(cancellationToken).ConfigureAwait(false);
            return new AutomationMacrosCollection(list.Select(MacrosFactory));
        }

        private TelreRexAutomationMacros MacrosFactory(AutomationMacrosHeader macrosHeader)
        {
            return new TelreRexAutomationMacros(macrosHeader);
        }

        public void RaiseUserEvent(UserAutomationEvent userEvent)
        {
            RaiseUserEventByID(userEvent.UserEventID);
        }

        public void RaiseUserEventByID(int eventID)
        {
            // Sends the raise request without waiting for any reply.
            Server.SendRequest(new RaiseEventCommand(eventID));
        }

        /// <summary>
        /// Only EventType.User gets its own class; every other type is kept as
        /// UnknownAutomationEvent, so no event is dropped here.
        /// </summary>
        private static TelreRexAutomationEvent EventFactory(AutomationEvent ev)
        {
            switch (ev.EventType)
            {
                case EventType.User:
                    return new UserAutomationEvent(ev);

                default:
                    return new UnknownAutomationEvent(ev);
            }
        }
    }
}
