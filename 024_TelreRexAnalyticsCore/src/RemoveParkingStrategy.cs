/*
 * Undoes a deleted or changed trace's role in a parking session. When the trace was the session's
 * entry, its entrance record is removed and the next entry of the same plate before the session's
 * exit is moved in. When the trace was the exit, the next later exit is moved in instead. A
 * moved-in trace that already belongs to another session deletes that session and its entrance
 * records, and the current session is then updated with the trace. If no replacement entry is
 * found, the session and its exit record are deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace TelreRex.Analytics.Core
{
    public class RemoveParkingStrategy : SingleParkingStrategy
    {
        public RemoveParkingStrategy(CarTraceModification modification, IParkingDatabase database,
            AuthorizedUser user,
            IReadOnlyDictionary<int, ParkingSettings> channels,
            IChannelMarkerService markerService, CancellationToken cancellationToken) 
            : base(modification, database, user, channels, markerService, cancellationToken)
        {
        }

        public override async Task<IReadOnlyList<ParkingEvent>> ExecuteAsync()
        {
            var parkingData = Modification.ParkingModificationInfo?.ParkingData;
            if (parkingData is null) return Array.Empty<ParkingEvent>();

            // Entry handling wins when the data is flagged as both entry and exit.
            if (parkingData.EnterID != null && parkingData.IsEnter)
                return await HandleDeleteEnterAsync();
            if (parkingData.ExitID != null && parkingData.IsExit)
                return await HandleDeleteExitAsync();
            return Array.Empty<ParkingEvent>();
        }

        #region DELETE ENTER
        private async Task<IReadOnlyList<ParkingEvent>> HandleDeleteEnterAsync()
        {
            var parkingData = Modification.ParkingModificationInfo.ParkingData;
            if (parkingData is null) return Array.Empty<ParkingEvent>();

            if (parkingData.EnterID is null) return Array.Empty<ParkingEvent>();

            var enterId = parkingData.EnterID.Value;
            var request = new EntranceRequest(User)
            {
                ID = enterId
            };
            await Database.DeleteParkingEntranceAsync(request, CancellationToken);

            // With no exit the search for a new entry is open-ended; with an exit it is bounded by
            // the exit's start time, so a replacement entry is sought before the exit.
            var finishTime = DateTime.MaxValue;
            LicensePlateAppearance parkingExit = null;
            if (parkingData.ExitID != null)
            {
                var exitId = parkingData.ExitID.Value;
                var req = new EntranceRequest(User)
                {
                    ID = exitId
                };
                parkingExit = await Database.FindTraceByEntranceAsync(req, CancellationToken);
                // A recorded exit ID whose trace cannot be found ends the operation with an
                // exception, after the entrance record has already been deleted.
                if (parkingExit is null) throw new ArgumentNullException(nameof(parkingExit));
                finishTime = parkingExit.StartTime;
            }

            return await DeleteAndUpdateEnter(parkingExit, finishTime);
        }
        private async Task<IReadOnlyList<ParkingEvent>> DeleteAndUpdateEnter(LicensePlateAppearance parkingExit,
            DateTime finishTime)
        {
            var parkingData = Modification.ParkingModificationInfo.ParkingData;
            if (parkingData is null) return Array.Empty<ParkingEvent>();

            // Looks for the next entry of the old trace's plate between its start time and
            // finishTime and, if found, moves it into this session.
            var newEnter = await ModifyEntrance(finishTime, parkingData.ParkingID, true);
            // Without a replacement entry the session cannot stand: its exit record and then the
            // session itself are deleted.
            if (newEnter is null)
            {
                if (parkingData.ExitID != null)
                {
                    var entranceRequest = new EntranceRequest(User)
                    {
                        ID = parkingData.ExitID.Value
                    };
                    await Database.DeleteParkingEntranceAsync(entranceRequest, CancellationToken);
                }

                var request = new DeleteRequest(User)
                {
                    ID = parkingData.ID
                };
                await Database.DeleteParkingAsync(request, CancellationToken);
            }

            var enter = newEnter != null 
                ? new ParkingEventProperties()
                    {TraceID = newEnter.New.ID, Channel = newEnter.New.Channel.AsString(), Timestamp = newEnter.New.StartTime}
                : null;
            
            // An exit is reported only together with a new entry; a session left without an entry
            // reports no exit.
            var exit = parkingExit != null && enter != null 
                ? new ParkingEventProperties()
                {
                    TraceID = parkingExit.ID,
                    Channel = parkingExit.Channel.AsString(),
                    Timestamp = parkingExit.StartTime
                }
                : null;

            // Example: a new entry and no recorded exit give a ParkingEnterEvent. A new entry plus
            // an exit give a ParkingExitEvent with both. No new entry gives a ParkingExitEvent
            // with only the ID, Enter and Exit null.
            if (exit == null && enter != null)
            {
                return new[]
                {
                    new ParkingEnterEvent
                    {
                        ID = parkingData.ID,
                        Enter = enter
                    }
                };
            }

            return new[]
            {
                new ParkingExitEvent()
                {
                    ID = parkingData.ID,
                    Enter = enter,
                    Exit = exit
                }
            };
        }
        /// <summary>
        /// Searches for the next trace of the old value's plate and country, from its start time to
        /// finishTime, passing the session's entry and exit flags. A hit goes to
        /// DeleteAndUpdateEntrance; no hit returns null.
        /// </summary>
        private async Task<OldNew> ModifyEntrance(DateTime finishTime, Guid? parkingID, bool isEnter)
        {
            var trace = Modification.OldValue;

            var parkingData = Modification.ParkingModificationInfo.ParkingData;
            if (parkingData is null) return null;

            // Entry channels are taken by car park and enter direction alone, while exit channels
            // must also be enabled; a marker string is null when GetMarker returns null.
            var channels = isEnter 
                ? Channels
                    .Where(x => x.Value.ParkingID == parkingID
                                && x.Value.Enter?.Direction != null)
                    .Select(x => MarkerService.GetMarker(x.Key)?.AsString())
                    .ToList()
                : Channels
                    .Where(x => x.Value.IsEnabled
                                && x.Value.ParkingID == parkingID
                                && x.Value.Exit?.Direction != null)
                    .Select(x => MarkerService.GetMarker(x.Key)?.AsString())
                    .ToList();

            var find = new FindNearEventRequest
            {
                Number = trace.Number,
                Country = trace.Country,
                Channels = channels,
                StartTime = trace.StartTime,
                FinishTime = finishTime,
                IsEnter = parkingData.IsEnter,
                IsExit = parkingData.IsExit,
                OrderByDescending = false
            };
            var nextEvent = await Database.FindNearEventAsync(find, CancellationToken);
            if (nextEvent is null) return null;
            return await DeleteAndUpdateEntrance(nextEvent);
        }
        private async Task<OldNew> DeleteAndUpdateEntrance(LicensePlateAppearance nextEvent)
        {
            var parkingData = Modification.ParkingModificationInfo.ParkingData;
            if (parkingData is null) return null;

            LicensePlateAppearance old = null;
            // A found trace that already belongs to another session takes that session with it:
            // the session and both its entrance records are deleted.
            var parking = nextEvent.Parking;
            if (parking != null)
            {
                var request = new DeleteRequest(User)
                {
                    ID = parking.ID
                };
                await Database.DeleteParkingAsync(request, CancellationToken);
                // Old carries only the ID of the deleted session, which DeleteAndUpdateExit
                // reports as an event of its own.
                old = new LicensePlateAppearance { ID = parking.ID };

            
                if (parking.EnterID != null)
                {
                    var entranceRequest = new EntranceRequest(User)
                    {
                        ID = parking.EnterID.Value
                    };
                    await Database.DeleteParkingEntranceAsync(entranceRequest, CancellationToken);
                }

                if (parking.ExitID != null)
                {
                    var entranceRequest = new EntranceRequest(User)
                    {
                        ID = parking.ExitID.Value
                    };
                    await Database.DeleteParkingEntranceAsync(entranceRequest, CancellationToken);
                }
            }

            // The moved-in trace fills the entry slot when this session's entry is being replaced.
            // Otherwise it fills the exit slot when the session is flagged as exit. The unused
            // slot is sent as null.
            var replacesEnter = parkingData.EnterID != null && parkingData.IsEnter;
            var driveProps = replacesEnter
                ? new EntranceProps {TraceId = nextEvent.ID, Timestamp = nextEvent.StartTime}
                : null;
            var exitProps = !replacesEnter && parkingData.IsExit
                ? new EntranceProps {TraceId = nextEvent.ID, Timestamp = nextEvent.StartTime}
                : null;

            var updateRequest = new UpdateParkingRequest
            {
                ID = parkingData.ID,
                Enter = driveProps,
                Exit = exitProps
            };
            await Database.UpdateParkingAsync(updateRequest, CancellationToken);

            return new OldNew {New = nextEvent, Old = old};
        }

        /// <summary>
        /// Pairs the moved-in trace (New) with an appearance whose only set field is the absorbed
        /// session's ID (Old); Old is null when no session was absorbed.
        /// </summary>
        private class OldNew
        {
            public LicensePlateAppearance Old { get; set; }
            public LicensePlateAppearance New { get; set; }
        }
        #endregion

        #region DELETE EXIT
        private async Task<IReadOnlyList<ParkingEvent>> HandleDeleteExitAsync()
        {
            var parkingData = Modification.ParkingModificationInfo.ParkingData;
            if (parkingData is null) return Array.Empty<ParkingEvent>();

            if (parkingData.ExitID is null) return Array.Empty<ParkingEvent>();

            var exitId = parkingData.ExitID.Value;
            var request = new EntranceRequest(User)
            {
                ID = exitId
            };
            // The exit record is deleted first; the entry ID and its trace must then exist, or an
            // ArgumentNullException is thrown after that deletion.
            await Database.DeleteParkingEntranceAsync(request, CancellationToken);

            var enterId = parkingData.EnterID;
            if (enterId is null) throw new ArgumentNullException(nameof(enterId));
            var req = new EntranceRequest(User)
            {
                ID = enterId.Value
            };
            var parkingEnter = await Database.FindTraceByEntranceAsync(req, CancellationToken);
            if (parkingEnter is null) throw new ArgumentNullException(nameof(parkingEnter));

            return await DeleteAndUpdateExit(parkingEnter);
        }
        private async Task<IReadOnlyList<ParkingEvent>> DeleteAndUpdateExit(LicensePlateAppearance parkingEnter)
        {
            var parkingData = Modification.ParkingModificationInfo.ParkingData;
            if (parkingData is null) return Array.Empty<ParkingEvent>();

            var finishTime = DateTime.MaxValue;
            // The search for a new exit has no upper time bound.
            var newExit = await ModifyEntrance(finishTime, parkingData.ParkingID, false);

            var events = new List<ParkingEvent>();
            // When the new exit came from another session, that session is reported first as an
            // event with only its ID. Then this session follows with its entry and the new exit,
            // or no exit when none was found.
            if (newExit?.Old != null)
            {
                events.Add(new ParkingExitEvent() {ID = newExit.Old.ID});
            }
            events.Add(new ParkingExitEvent
            {
                ID = parkingData.ID,
                Enter = new ParkingEventProperties {TraceID = parkingEnter.ID, Channel = parkingEnter.Channel.AsString(), Timestamp = parkingEnter.StartTime},
                Exit = newExit != null 
                    ? new ParkingEventProperties { TraceID = newExit.New.ID, Channel = newExit.New.Channel.AsString(), Timestamp = newExit.New.StartTime} 
                    : null
            });
            return events;
        }
        #endregion
    }
}
