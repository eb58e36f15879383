/*
 * Provides request/reply helpers on a server session that send a list request and wait for the
 * list message that answers it. Each method builds a TaskCompletionSource, hooks the session's
 * message and disconnect events, sends the command, then awaits. Whichever of reply, disconnect,
 * send failure or cancellation comes first settles the task, and the handlers are unhooked in
 * finally. Replies are matched only by message type, so the first list message of that type seen
 * after subscribing is taken as the answer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Messaging;
using TelreRex.Utils;

namespace TelreRex
{
    static class AutomationHelper
    {
        /// <summary> Запрашивает список списков событий </summary>
        public static async Task<IReadOnlyList<AutomationEvent>> GetAllEventsAsync(this TelreRexServer session, CancellationToken cancellationToken)
        {
            // TrySet* calls are used throughout because several sources may race to complete this
            // task; the first wins and later ones are ignored.
            var tcs = new TaskCompletionSource<IReadOnlyList<AutomationEvent>>();
            using var @_ = cancellationToken.TrySetCanceled(tcs);
            // Subscribing before the request is sent means a reply that arrives immediately cannot
            // be missed.
            session.NewServerMessage += OnNewServerMessage;
            session.Disconnected += OnDisconnected;

            void OnDisconnected(object sender, EventArgs e)
            {
                tcs.TrySetException(new ServerDisconnectedException());
            }

            void OnNewServerMessage(object sender, TelreRexMessage msg)
            {
                if (msg is EventListMessage eventListMessage)
                {
                    tcs.TrySetResult(eventListMessage.EventList);
                }
            }
            try
            {
                try
                {
                    session.SendRequest(new GetEventListCommand());
                }
                catch (Exception ex)
                {
                    // A send failure is stored in the task rather than thrown here, so the await
                    // below rethrows it and finally still unhooks the handlers.
                    tcs.TrySetException(ex);
                }
                return await tcs.Task.ConfigureAwait(false);
            }
            finally
            {
                session.NewServerMessage -= OnNewServerMessage;
                session.Disconnected -= OnDisconnected;
            }
        }
        
        /// <summary> Запрашивает список списков 'макросов' </summary>
        public static async Task<IReadOnlyList<AutomationMacrosHeader>> GetAllMacrosAsync(this TelreRexServer session, CancellationToken cancellationToken)
        {
            // Same pattern as GetAllEventsAsync, completed by MacrosListMessage instead.
            var tcs = new TaskCompletionSource<IReadOnlyList<AutomationMacrosHeader>>();
            using var @_ = cancellationToken.TrySetCanceled(tcs);
            session.NewServerMessage += OnNewServerMessage;
            session.Disconnected += OnDisconnected;

            void OnDisconnected(object sender, EventArgs e)
            {
                tcs.TrySetException(new ServerDisconnectedException());
            }

            void OnNewServerMessage(object sender, TelreRexMessage msg)
            {
                if (msg is MacrosListMessage macrosListMessage)
                {
                    tcs.TrySetResult(macrosListMessage.MacrosList);
                }
            }
            try
            {
                try
                {
                    session.SendRequest(new GetMacrosListCommand());
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
                return await tcs.Task.ConfigureAwait(false);
            }
            finally
            {
                session.NewServerMessage -= OnNewServerMessage;
                session.Disconnected -= OnDisconnected;
            }
        }
    }
}
