/*
 * Searches a server's analytics events in two HTTP steps. FindEventsAsync sends a filter built by
 * ConvertRequest and gets back event ids. GetEventsAsync with a GetEventsRequest fetches the full
 * events for given ids and turns them into client events. The streaming GetEventsAsync chains the
 * two: it fetches the ids once, then requests them in pages of 50 and yields each page's events as
 * that page arrives. Both HTTP methods return empty results when the server lacks basic search,
 * use the parameters from GetParameters and rethrow every exception through AnalyticsExceptionEx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using AnalyticsEvent = TelreRex.Client.SDK.AnalyticsEvent;
using GetEventsRequest = TelreRex.Analytics.SDK.GetEventsRequest;

namespace TelreRex.AnalyticsServer.Reports;

public class BasicEventsSearch : IBasicEventsSearch
    {
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(20);
        private AnalyticsServer Server { get; }
        private AnalyticServiceHttp HttpService { get; }
        private readonly AnalyticsEventConverter _eventConverter;
        
        public BasicEventsSearch(AnalyticsServer server, AnalyticServiceHttp httpService)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));
            HttpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
            // The converter is created once per instance and bound to the same server, so every
            // converted event comes from that server.
            _eventConverter = new AnalyticsEventConverter(server);
        }

        private bool BasicEventsSearchSupported => AnalyticsServerFeatures.BasicEventsSearchSupported(Server);
        
        public async IAsyncEnumerable<AnalyticsEvent> GetEventsAsync(EventsFilterRequest request, [EnumeratorCancellation]CancellationToken cancellationToken)
        {
            var eventIds = await FindEventsAsync(request, cancellationToken).ConfigureAwait(false);
            // Pages keep each detail request at 50 ids or fewer; 120 ids, for example, become
            // requests of 50, 50 and 20. Because this is an async iterator, the next page is only
            // requested when the consumer asks for more. With no ids, SplitIntoPages still yields
            // one empty page, so one request with an empty id list is made.
            foreach (var page in eventIds.SplitIntoPages(50))
            {
                var events = await GetEventsAsync(new Client.SDK.GetEventsRequest(page, request.WithPictures), cancellationToken).ConfigureAwait(false);
                foreach (var e in events)
                {
                    yield return e;
                }
            }
        }

        public async Task<IReadOnlyList<string>> FindEventsAsync(EventsFilterRequest request, CancellationToken cancellationToken)
        {
            try
            {
                // An unsupported server gives an empty list rather than an error, so the stream
                // above ends without items.
                if (!BasicEventsSearchSupported)
                    return Array.Empty<string>();
                
                var req = ConvertRequest(request);
                var response = await HttpService.Events.FindEventsAsync(req, GetParameters(), cancellationToken).ConfigureAwait(false);
                return response.Events;
            }
            catch (Exception ex)
            {
                // The wrapper is told whether the token was already cancelled when the failure
                // happened.
                throw AnalyticsExceptionEx.WrapException(ex, cancellationToken.IsCancellationRequested);
            }
        }

        public async Task<IReadOnlyList<AnalyticsEvent>> GetEventsAsync(Client.SDK.GetEventsRequest request, CancellationToken cancellationToken)
        {
            try
            {
                if (!BasicEventsSearchSupported)
                    return Array.Empty<AnalyticsEvent>();
                
                var req = new GetEventsRequest { Events = request.Ids, WithImages = request.WithImages };
                var response = await HttpService.Events.GetEventsAsync(req, GetParameters(), cancellationToken).ConfigureAwait(false);
                // Each event is wrapped in ReceivedEvent and converted, and events the converter
                // returns as null are dropped. The result can therefore hold fewer events than ids
                // requested, and the null-forgiving step only satisfies the compiler.
                return response.Events
                    .Select(x => new ReceivedEvent(x))
                    .Select(x => _eventConverter.Convert(x))
                    .Where(x => x != null)
                    .Select(x => x!).ToArray();
            }
            catch (Exception ex)
            {
                // Unlike FindEventsAsync, this call always passes false as the cancellation flag.
                throw AnalyticsExceptionEx.WrapException(ex, false);
            }
        }

        private RequestParameters GetParameters()
        {
            return AuthServerParameter.GetParameters(Server, RequestTimeout);
        }

        private static global::TelreRex.Analytics.SDK.FindEventsRequest ConvertRequest(EventsFilterRequest request)
        {
            return new global::TelreRex.Analytics.SDK.FindEventsRequest
            {
                // A null Channels list leaves Markers null, and null type lists leave the matching
                // filter rule null.
                StartTime = request.StartTime.AsUnspecified(),
                EndTime = request.EndTime.AsUnspecified(),
                Markers = request.Channels?.Select(x => TypeConverters.ConvertMarker(x)).ToList(),
                Filters = new global::TelreRex.Analytics.SDK.EventFilters
                {
                    EventTypes = GetEventFilterRule(request.EventTypes),
                    ObjectTypes = GetObjectFilterRule(request.ObjectTypes)
                },
                Count = request.Count,
                OrderByDescending = request.OrderByDescending
            };
        }

        /// <summary>
        /// A null list yields no rule at all, while a list yields an Include rule of distinct SDK
        /// event types; two client types mapping to the same event type produce a single entry.
        /// </summary>
        private static global::TelreRex.Analytics.SDK.IncludeExcludeRule<global::TelreRex.Analytics.SDK.EventType>? GetEventFilterRule(IReadOnlyList<Type>? eventTypes)
        {
            if (eventTypes == null)
                return null;
            
            var filters = AnalyticsTypesBuilder.GetEventFilterSettings(eventTypes)
                .Select(x => x.EventType).Distinct().ToList();
            return new global::TelreRex.Analytics.SDK.IncludeExcludeRule<global::TelreRex.Analytics.SDK.EventType>()
            {
                Include = filters
            };
        }
        
        /// <summary>
        /// Works the same way as GetEventFilterRule, but for object classes.
        /// </summary>
        private static global::TelreRex.Analytics.SDK.IncludeExcludeRule<global::TelreRex.Analytics.SDK.ObjectClassType>? GetObjectFilterRule(IReadOnlyList<Type>? objectTypes)
        {
            if (objectTypes == null)
                return null;
            
            var filters = AnalyticsTypesBuilder.GetObjectFilterSettings(objectTypes)
                .Select(x => x.ObjectType).Distinct().ToList();
            return new global::TelreRex.Analytics.SDK.IncludeExcludeRule<global::TelreRex.Analytics.SDK.ObjectClassType>()
            {
                Include = filters
            };
        }
        
        private static void Substitute(IList<global::TelreRex.Analytics.SDK.EventType> eventTypes, global::TelreRex.Analytics.SDK.EventType from, global::TelreRex.Analytics.SDK.EventType to)
        {
            var index = eventTypes.IndexOf(from);
            if (index >= 0)
            {
                eventTypes[index] = to;
            }
        }
    }
