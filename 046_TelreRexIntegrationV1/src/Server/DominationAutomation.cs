/*
 * Lists a server's automation user events for the client and raises one by ID, going through
 * DominationServer.Impl. When Impl is null, listing returns an empty list and raising does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.IntegrationV1.Server
{
    public class DominationAutomation : NotifyObject, IServerAutomation
    {
        private readonly DominationServer _server;

        public DominationAutomation(DominationServer server)
        {
            _server = server ?? throw new ArgumentNullException(nameof(server));
        }

        public async Task<IReadOnlyList<IAutomationUserEvent>> GetAllUserEventsAsync(CancellationToken cancellationToken)
        {
            if (_server.Impl == null)
            {
                return Array.Empty<AutomationUserEvent>();
            }

            try
            {
                var events = await _server.Impl.Automation.GetAllEventsAsync(cancellationToken).ConfigureAwait(false);
                var macros = await _server.Impl.Automation.GetAllMacrosAsync(cancellationToken).ConfigureAwait(false);
                // Events and macros are fetched one after the other. Each event takes its name
                // from the macro whose ID equals its MacrosID, or "?" when none matches, and
                // Behavior is converted by its byte value.
                return events.UserEvents.Select(x => new AutomationUserEvent
                {
                    Id = x.UserEventID,
                    Name = macros.FirstOrDefault(m => m.ID == x.MacrosID)?.Name ?? "?",
                    Behavior = (EventBehavior)(byte)x.Behavior
                }).ToList();
            }
            catch (Exception)
            {
                // Any failure, cancellation included, gives an empty list instead of an exception.
                return Array.Empty<AutomationUserEvent>();
            }
        }

        public void RaiseUserEventById(int eventId)
        {
            _server.Impl?.Automation.RaiseUserEventByID(eventId);
        }

        /// <summary>
        /// Read-only event item whose ToString returns Name for display.
        /// </summary>
        class AutomationUserEvent : NotifyObject, IAutomationUserEvent
        {
            public int Id { get; init; }

            public string Name { get; init; } = string.Empty;
            
            public EventBehavior Behavior { get; init; }

            public override string ToString() => Name;
        }
    }
}
