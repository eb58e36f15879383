/*
 * Client helpers: argument classes describing IP camera stream errors, marker lookups on marked
 * objects, and assistants that query many parking or car recognition sources at once. Each
 * assistant builds one request and starts a call per source. It collects the results that
 * completed without error through LoadAsync, flattens them, drops nulls and entities sharing a
 * type and ID, then orders them by time. Preset and position descriptions are plain immutable
 * holders for a name with an index, and for an index range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Common;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.UICommon;
namespace TelreRex.Client.SDK
{
    /// <summary>
    /// Base payload for camera errors, naming the marked stream that failed and the error kind;
    /// subclasses add the detail for particular kinds.
    /// </summary>
    public class IPCamErrorArgs
    {
        public Marker Marker { get; }
        public CamStream Source { get; }
        public IPCamError ErrorType { get; }

        public IPCamErrorArgs(Marker marker, CamStream source, IPCamError errorType)
        {
            Marker = marker;
            Source = source;
            ErrorType = errorType;
        }
    }
    public class IPCamErrorTimeoutArgs : IPCamErrorArgs
    {
        public int TimeoutSec { get; }

        public IPCamErrorTimeoutArgs(Marker marker, CamStream source, int timeoutSec) : base(marker, source, IPCamError.Timeout)
        {
            TimeoutSec = timeoutSec;
        }
    }
    public class IPCamErrorIFrameTimeoutArgs : IPCamErrorArgs
    {
        public int TimeoutSec { get; }

        public IPCamErrorIFrameTimeoutArgs(Marker marker, CamStream source, int timeoutSec) : base(marker, source, IPCamError.Timeout)
        {
            TimeoutSec = timeoutSec;
        }
    }
    public class IPCamErrorBufferOverflowArgs : IPCamErrorArgs
    {
        public int FrameSize { get; }

        /// <summary>
        /// The constructor fixes the kind to BufferOverflow; FrameSize holds the frame size given
        /// by the caller.
        /// </summary>
        public IPCamErrorBufferOverflowArgs(Marker marker, CamStream source, int frameSize) : base(marker, source, IPCamError.BufferOverflow)
        {
            FrameSize = frameSize;
        }
    }
    public class IPCamHtmlResponseErrorArgs : IPCamErrorArgs
    {
        public string HtmlCode { get; }

        /// <summary>
        /// Unlike the other subclasses, this one lets the caller choose the error kind, so several
        /// kinds can carry a response code.
        /// </summary>
        public IPCamHtmlResponseErrorArgs(Marker marker, CamStream source, IPCamError errorType, string htmlCode) : base(marker, source, errorType)
        {
            HtmlCode = htmlCode;
        }
    }
    public class IpCamUnknownErrorArgs : IPCamErrorArgs
    {
        public string OriginalMessage { get; }

        public IpCamUnknownErrorArgs(Marker marker, CamStream source, string originalMessage) : base(marker, source, IPCamError.Unknown)
        {
            OriginalMessage = originalMessage;
        }
    }
    public static class MarkedExtensions
    {
        /// <summary>
        /// Определяет маркер у переданного объекта. Если переданный объект null, то результат - null
        /// </summary>
        public static Marker GetMarker(this IUniqueMarked obj)
        {
            // Prefers the unique marker and falls back to the ordinary one when the unique marker
            // is null.
            return obj?.UniqueMarker ?? obj?.Marker;
        }

        /// <summary>
        /// Возвращает флаг, указывающий на то, что объект соответствует маркеру
        /// </summary>
        /// <returns>true - если совпадают маркер уникальный или маркер человек понятный</returns>
        public static bool Matches(this IUniqueMarked obj, Marker marker)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            // True when either marker compares equal to the argument.
            return obj.UniqueMarker == marker || obj.Marker == marker;
        }
    }
    public static class ParkingAssistant
    {
        public static async Task<IReadOnlyList<ParkingEvent>> GetAllActiveParkingAsync(this IParkingService service, CancellationToken cancellationToken)
        {
            var request = new GetActiveParkingRequest();
            var response = await service.GetAllActive()
                .Select(x => x.GetActiveParkingAsync(request, cancellationToken))
                .InCompletionOrder().LoadAsync(cancellationToken).ConfigureAwait(false);
            // Distinct keeps the first copy of each entity, so the order in which responses are
            // listed decides which copy survives.
            var dist = response.SelectMany(x => x.Appearances).Where(x => x != null).DistinctEntities(); // все события (вьезд, выезд)

            // Events without an entry are dropped, which also keeps Enter non-null for the sort
            // key below.
            var result =
                (from current in dist where current.Enter != null select current).ToList();

            // The sort key is the exit time when present, otherwise the entry time. An event that
            // entered at 10:00 and left at 10:30 therefore sorts after one that entered at 10:15
            // and is still parked.
            return result
                .OrderBy(x => x.Exit?.Timestamp ?? x.Enter.Timestamp).ToList();
        }

        public static async Task<IReadOnlyList<ParkingEvent>> GetRecentParkingAsync(this IParkingService service,
            int count, CancellationToken cancellationToken)
        {
            // Count goes into the request sent to each parking; nothing here trims the merged list
            // back to count.
            var request = new LastParkingRecognitionRequest(count);
            var response = await service.GetAllActive()
                .Select(x => x.GetRecentParkingEventsAsync(request, cancellationToken))
                .InCompletionOrder().LoadAsync(cancellationToken).ConfigureAwait(false);
            var dist = response.SelectMany(x => x.Appearances).Where(x => x != null).DistinctEntities(); // все события (вьезд, выезд)

            var result =
                (from current in dist where current.Enter != null select current).ToList();
            
            return result
                .OrderBy(x => x.Exit?.Timestamp ?? x.Enter.Timestamp).ToList();
        }

        public static async Task<IReadOnlyList<ParkingEvent>> GetRecentParkingEventsAsync(this IParkingService service, int count,
            CancellationToken cancellationToken)
        {
            // Asks for five times the requested number: for a count of 20, each parking is asked
            // for 100 recent events. The result is not cut back to count.
            var requestedCount = count * 5;
            var parkingResponses = await service.GetRecentParkingAsync(requestedCount, cancellationToken).ConfigureAwait(false);
            // This query starts only after the recent-events query has finished.
            var active = await service.GetAllActiveParkingAsync(cancellationToken).ConfigureAwait(false);

            // Both inputs were already filtered to events with an entry, so Enter is non-null
            // here. When an event appears in both lists, the copy from the recent list is kept,
            // because it comes first in the concatenation.
            return parkingResponses.Concat(active).DistinctEntities().OrderBy(x => x.Exit?.Timestamp ?? x.Enter.Timestamp).ToList();
        }

        public static async Task<IReadOnlyList<ParkingGroup>> GetAllGroupsAsync(this IParkingService service,
            CancellationToken cancellationToken)
        {
            // Each parking returns a list of groups. The lists are flattened, and groups sharing a
            // type and ID are reduced to their first copy.
            return (await service.GetAllActive()
                    .Select(x => x.GetParkingGroupsAsync(cancellationToken)).InCompletionOrder()
                    .LoadAsync(cancellationToken).ConfigureAwait(false))
                .SelectMany(x => x).Where(x => x != null)
                .DistinctEntities().ToList();
        }

        public static async Task<IReadOnlyList<ParkingEvent>> FindAsync(this IParkingService service,
            FindParkingEventsRequest request,
            CancellationToken cancellationToken)
        {
            var responses = await service.GetAllActive().Select(x => FindEventsAsync(x, request, cancellationToken)).InCompletionOrder().LoadAsync(cancellationToken).ConfigureAwait(false);
            // Unlike the methods above, events without an entry are not filtered out here; an event
            // with neither entry nor exit gets a null sort key.
            return responses.SelectMany(x => x.Appearances).Where(x => x != null).DistinctEntities().OrderBy(x => x.Exit?.Timestamp ?? x.Enter?.Timestamp).ToList();
        }

        /// <summary>
        /// Makes two round trips per parking: first it fetches the matching event IDs, then the
        /// events themselves. If either call throws, the task faults and LoadAsync leaves that
        /// parking out.
        /// </summary>
        private static async Task<ParkingAppearanceResponse> FindEventsAsync(IParking parking, FindParkingEventsRequest request,
            CancellationToken cancellationToken)
        {
            var idsResponse = await parking.FindEventsAsync(request, cancellationToken).ConfigureAwait(false);
            return await parking.GetEventsAsync(new GetParkingEventsRequest(idsResponse.Ids), cancellationToken).ConfigureAwait(false);
        }
    }
    public static class LprAssistant
    {
        public static async Task<IReadOnlyList<LicensePlateAppearance>> GetRecentEventsAsync(
            this ICarRecognitionService service, int count, IReadOnlyList<TrackedAnalyticsChannel> channels, IReadOnlyList<RecognitionState> states, CancellationToken cancellationToken)
        {
            // The request carries the marker of every requested channel, and all recognizers share
            // it.
            var request = new LastCarNumberRecognitionRequest()
            {
                Count = count,
                Markers = channels.Select(x => x.Marker).ToList(),
                States = states,
            };

            // Recognizers are chosen by the channels' Channel values, while the request filters by
            // their Marker values.
            var response = await service.GetActiveRecognizers(channels.Select(x => x.Channel))
                .Select(x => x.GetRecentEventsAsync(request, cancellationToken)).InCompletionOrder()
                .LoadAsync(cancellationToken).ConfigureAwait(false);

            // Appearances are ordered by StartTime ascending, oldest first.
            return response.SelectMany(x => x.Appearances).Where(x => x != null).DistinctEntities().OrderBy(x => x.StartTime).ToList();
        }
    }
    public class PrepositionDescription
    {
        public string Name { get; }
        public int Index { get; }

        public PrepositionDescription(string name, int index)
        {
            Name = name;
            Index = index;
        }

        public override string ToString()
        {
            return Name;
        }
    }
    public class PositionDescriptions
    {
        public int MinimumIndex { get; }
        public int MaximumIndex { get; }

        public PositionDescriptions(int minimumIndex, int maximumIndex)
        {
            MinimumIndex = minimumIndex;
            MaximumIndex = maximumIndex;
        }

        /// <summary>
        /// Uses -1 for both bounds to mark positions as not supported.
        /// </summary>
        public static PositionDescriptions CreateNotSupported()
        {
            return new PositionDescriptions(-1, -1);
        }
    }
}
