/*
 * Applies an added or edited car trace to parking sessions. ExecuteAsync compares the new trace's
 * direction with the car park's enter and exit directions. On an entry it opens a session, and may
 * close it at once with a later exit trace of the same plate. On an exit it closes the session
 * opened by that plate's earlier entry. The open, close and enter-lookup calls go through wrappers
 * that write exceptions to the console and yield null, so a failed step ends as an empty result
 * rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Shared context comes from SingleParkingStrategy; the list ExecuteAsync returns holds at most
    /// one event.
    /// </summary>
    public class AddParkingStrategy : SingleParkingStrategy
    {
        public AddParkingStrategy(CarTraceModification modification, IParkingDatabase database, AuthorizedUser user,
            IReadOnlyDictionary<int, ParkingSettings> channels, IChannelMarkerService markerService, CancellationToken cancellationToken) 
            : base(modification, database, user, channels, markerService, cancellationToken)
        {
        }

        public override async Task<IReadOnlyList<ParkingEvent>> ExecuteAsync()
        {
            var trace = Modification.NewValue;

            var settings = Modification.ParkingModificationInfo.ParkingSettings;
            // Without settings for the trace's car park no direction can be matched, so nothing
            // changes.
            if (settings == null) return Array.Empty<ParkingEvent>();
            // The enter check runs first, so a direction that matches both sides counts as an
            // entry.
            if (settings.Enter?.Direction == trace.Direction)
            {
                var item = await EnterParking();
                // A null from EnterParking falls through to the empty result: opening or closing
                // failed, or an old session could not be reopened.
                if (item != null) return new[] { item };
            } 
            else if (settings.Exit?.Direction == trace.Direction)
            {
                var item = await ExitParking();
                if (item != null) return new[] { item };
            }

            return Array.Empty<ParkingEvent>();
        }
        private async Task<ParkingEvent> ExitParking()
        {
            var trace = Modification.NewValue;
            var settings = Modification.ParkingModificationInfo.ParkingSettings;

            // The session to close is found by plate number, country and car park; when none is
            // found, or the lookup throws, the exit is ignored.
            var enterEvent = await GetParkingEnter(trace, settings.ParkingID);

            if (enterEvent == null) return null;

            // The exit time is the new trace's start time, and the trace ID links the closing
            // record to that trace.
            var closeParkingRequest = new CloseParkingRequest(User)
            {
                ID = enterEvent.ID,
                ExitTime = trace.StartTime,
                TraceID = trace.ID
            };
            return await CloseParking(closeParkingRequest);
        }
        private async Task<ParkingEvent> EnterParking()
        {
            var trace = Modification.NewValue;
            var prevTrace = Modification.OldValue;
            
            var settings = Modification.ParkingModificationInfo.ParkingSettings;
            var parkingData = Modification.ParkingModificationInfo.ParkingData;

            // Reopening is allowed only when an enter side is configured, the plate number changed
            // between the old and new trace, and the new trace points in the enter direction.
            bool CanOpenOldParking() => settings.Enter != null
                                        && trace.Number != prevTrace.Number
                                        && trace.Direction == settings.Enter.Direction;

            ParkingEvent parking;
            // ParkingData flagged as exit means the edited trace was the exit of an existing
            // session; then a session is opened for the new plate and returned without searching
            // for an exit.
            if (parkingData != null && parkingData.IsExit)
            {
                if (!CanOpenOldParking()) return null;

                var openParkingRequest = new OpenParkingRequest(User)
                {
                    ParkingID = settings.ParkingID,
                    Number = trace.Number,
                    Country = trace.Country,
                    EnterTime = trace.StartTime,
                    TraceID = trace.ID
                };

                return await OpenParking(openParkingRequest).ConfigureAwait(false);
            }
            else
            {
                var openParkingRequest = new OpenParkingRequest(User)
                {
                    ParkingID = settings.ParkingID,
                    Number = trace.Number,
                    Country = trace.Country,
                    EnterTime = trace.StartTime,
                    TraceID = trace.ID
                };

                parking = await OpenParking(openParkingRequest).ConfigureAwait(false);
            }

            // Only a successfully opened session in a car park with an exit direction is checked
            // for a later exit of the same plate, so an entry added after the fact is closed at
            // once.
            if (parking != null && settings.Exit != null && settings.Exit.Direction != null)
            {

                var exitTrace = await FindNearExit(settings.ParkingID)
                    .ConfigureAwait(false);

                // No later exit found: the opened session is returned still open.
                if (exitTrace is null) return parking;

                var closeParking = new CloseParkingRequest(User)
                {
                    ID = parking.ID,
                    TraceID = exitTrace.ID,
                    ExitTime = exitTrace.StartTime
                };
                // Returns whatever CloseParking yields, which is null if the close call throws.
                return await CloseParking(closeParking).ConfigureAwait(false);
            }

            // Reached when opening failed or the car park has no exit side. This returns the
            // opened session, or null when opening failed.
            return parking;
        }
        /// <summary>
        /// Asks the database for an exit event of the same plate and country from the trace's start
        /// time onward, with no upper time bound and ascending order.
        /// </summary>
        private async Task<LicensePlateAppearance> FindNearExit(Guid? parkingID)
        {
            var trace = Modification.NewValue;
            // Only enabled channels of this car park that have an exit direction count; each
            // channel ID is turned into its resolved marker string, which can be null.
            var channels = Channels
                .Where(x => x.Value.IsEnabled 
                            && x.Value.ParkingID == parkingID
                            && x.Value.Exit?.Direction != null)
                .Select(x => MarkerService.GetMarker(x.Key)?.AsString())
                .ToList();
            var find = new FindNearEventRequest
            {
                Channels = channels,
                Number = trace.Number,
                Country = trace.Country,
                StartTime = trace.StartTime,
                FinishTime = DateTime.MaxValue,
                IsExit = true,
                OrderByDescending = false
            };
            return await Database.FindNearEventAsync(find, CancellationToken);
        }
        /// <summary>
        /// Exceptions from the lookup are written to the console and turned into null, which
        /// ExitParking reads as no session to close.
        /// </summary>
        private async Task<ParkingEvent> GetParkingEnter(LicensePlateAppearance newValue, Guid? parkingID)
        {
            ParkingEvent parkingEnter = null;
            try
            {
                var getTraceRequest = new GetEnterTraceRequest
                {
                    Number = newValue.Number,
                    Country = newValue.Country,
                    ParkingID = parkingID
                };
                parkingEnter = await Database.GetEnterTraceAsync(getTraceRequest, CancellationToken)
                    .ConfigureAwait(false);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }
            return parkingEnter;
        }
        /// <summary>
        /// A thrown exception becomes null, which EnterParking reads as not opened.
        /// </summary>
        private async Task<ParkingEvent> OpenParking(OpenParkingRequest openParkingRequest)
        {
            ParkingEvent parking = null;
            try
            {
                parking = await Database.OpenParkingAsync(openParkingRequest, CancellationToken);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }

            return parking;
        }
        /// <summary>
        /// As in OpenParking, a thrown exception yields null.
        /// </summary>
        private async Task<ParkingEvent> CloseParking(CloseParkingRequest closeParkingRequest)
        {
            ParkingEvent parking = null;
            try
            {
                parking = await Database.CloseParkingAsync(closeParkingRequest, CancellationToken);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }

            return parking;
        }
    }
}
