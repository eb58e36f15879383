/*
 * Turns client-side parking requests into analytics SDK requests, sends them through the parking
 * part of the HTTP service, and turns the replies back into client events and groups. Every call
 * carries parameters from GetParameters with a 10-second timeout, and every public method wraps
 * any exception with AnalyticsExceptionEx.WrapException. Service events are built with
 * AnalyticsTypesBuilder.CreateEvent and stamped with the server's marker. Fetching recent events
 * chains the find and get calls: the first returns ids, the second loads the full events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;

namespace TelreRex.AnalyticsServer.Reports
{
    public class ParkingBuilder : IParking
    {
        #region Private constants

        /// <summary>
        /// Used as the timeout for every request built by GetParameters.
        /// </summary>
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);

        #endregion

        #region Private properties

        private AnalyticsServer Server { get; }

        private AnalyticServiceHttp HttpService { get; }

        /// <summary>
        /// Builds a new parameter set on each call, each with the 10-second timeout.
        /// </summary>
        private RequestParameters GetParameters()
        {
            return AuthServerParameter.GetParameters(Server, RequestTimeout);
        }

        #endregion
        #region Private methods
        #endregion

        #region Public methods

        public ParkingBuilder(AnalyticsServer server, AnalyticServiceHttp httpService)
        {
	        Server = server ?? throw new ArgumentNullException(nameof(server));
	        HttpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
        }

        #region IParking

        public async Task<ObjectAppearanceIdResponse> FindEventsAsync(FindParkingEventsRequest request, CancellationToken cancellationToken)
        {
            if (request is null)
            {
                throw new ArgumentNullException(nameof(request));
            }

	        try
	        {
                var parameters = GetParameters();
				// Runs inside the try block, so a conversion failure is wrapped like a service
				// error.
				var serviceRequest = ConvertRequest(request);

                var response = await HttpService.Parking.FindParkingEventsAsync(serviceRequest, parameters, cancellationToken).ConfigureAwait(false);
                // Only the ids come back here; GetEventsAsync is needed to load the full events.
                return new ObjectAppearanceIdResponse { Ids = response.Parkings };
            }
            catch (Exception e)
            {
                // Обертываем в специальный объект работы с исключением аналитики
                throw AnalyticsExceptionEx.WrapException(e);
            }
        }

        private static TelreRex.Analytics.SDK.FindParkingRequest ConvertRequest(FindParkingEventsRequest request)
        {
	        return new TelreRex.Analytics.SDK.FindParkingRequest
	        {
                StartTime = request.StartTime.AsUnspecified(),
				EndTime = request.EndTime.AsUnspecified(),
				Parkings = Convert(request),
				Numbers = request.Numbers,
				Country = request.Country,
                Count = request.Count,
                OrderByDescending = request.OrderByDescending,
	        };
        }

        /// <summary>
        /// A null Parkings list is returned as null without calling ReplaceNull; only a non-null
        /// list goes through it.
        /// </summary>
        private static IReadOnlyList<string> Convert(FindParkingEventsRequest request)
        {
            if (request.Parkings is null)
                return null;

	        return BuilderHelper.ReplaceNull(request.Parkings);
        }

        public async Task<ParkingAppearanceResponse> GetEventsAsync(GetParkingEventsRequest request, CancellationToken cancellationToken)
        {
            if (request is null)
            {
                throw new ArgumentNullException(nameof(request));
            }

	        try
	        {
                RequestParameters parameters = GetParameters();
				var serviceRequest = ConvertRequest(request);
                var response = await HttpService.Parking.GetParkingEventsAsync(serviceRequest, parameters, cancellationToken).ConfigureAwait(false);
                // OfType keeps only results that really are ParkingEvent instances, so null
                // results or other event types from CreateEvent are dropped silently rather than
                // failing the call.
                return new ParkingAppearanceResponse(response.Parkings
                    .Select(x => AnalyticsTypesBuilder.CreateEvent(x, Marker.Empty, Server.Marker))
                    .OfType<ParkingEvent>()
                    .ToList());
            }
            catch (Exception e)
            {
                // Обертываем в специальный объект работы с исключением аналитики
                throw AnalyticsExceptionEx.WrapException(e);
            }
        }

        private static TelreRex.Analytics.SDK.GetParkingRequest ConvertRequest(GetParkingEventsRequest request)
        {
            return new TelreRex.Analytics.SDK.GetParkingRequest
            {
                Parkings = request.Ids,
            };
        }

        /// <summary>
        /// Unlike the other query methods, there is no null check on the request; a null request
        /// fails inside Convert and is wrapped by the general catch.
        /// </summary>
        public async Task<ParkingAppearanceResponse> GetActiveParkingAsync(GetActiveParkingRequest request, CancellationToken cancellationToken)
        {
            try
            {
                var parkingRequest = Convert(request);
                var response = await HttpService.Parking.GetActiveParkingAsync(parkingRequest, GetParameters(), cancellationToken)
                    .ConfigureAwait(false);
                return new ParkingAppearanceResponse(response.Select(x => AnalyticsTypesBuilder.CreateEvent(x, Marker.Empty, Server.Marker))
                    .OfType<ParkingEvent>()
                    .ToList());
            }
            catch (HttpSendErrorException e) when (e.StatusCode == HttpStatusCode.NotFound)
            {
                // The filter is checked before the general catch, so a 404 from the service gives
                // an empty list instead of an exception.
                return new ParkingAppearanceResponse(Array.Empty<ParkingEvent>());
            }
            catch (Exception e)
            {
                // Обертываем в специальный объект работы с исключением аналитики
                throw AnalyticsExceptionEx.WrapException(e);
            }
        }

        /// <summary>
        /// A null Parkings sequence stays null; otherwise it is copied into a new list.
        /// </summary>
        private static TelreRex.Analytics.SDK.GetActiveParkingRequest Convert(GetActiveParkingRequest request)
        {
	        return new TelreRex.Analytics.SDK.GetActiveParkingRequest
	        {
				Parkings = request.Parkings?.ToList(),
	        };
        }

        public async Task<ParkingEvent> AddCarAsync(OpenParkingTicketRequest request, CancellationToken cancellationToken)
        {
	        try
	        {
                var serviceRequest = Convert(request);
                var response = await HttpService.Parking.OpenParkingAsync(serviceRequest, GetParameters(), cancellationToken).ConfigureAwait(false);
                var serviceEvent = AnalyticsTypesBuilder.CreateEvent(response, Marker.Empty, Server.Marker);
                // The direct cast throws InvalidCastException if CreateEvent returns some other
                // event type; the catch then wraps it.
                return (ParkingEvent)serviceEvent;
            }
            catch (Exception e)
            {
                // Обертываем в специальный объект работы с исключением аналитики
                throw AnalyticsExceptionEx.WrapException(e);
            }
        }

        /// <summary>
        /// Mirrors AddCarAsync: the converted request closes a ticket, and the reply is cast to
        /// ParkingEvent, which throws for any other event type.
        /// </summary>
        public async Task<ParkingEvent> DropCarAsync(CloseParkingTicketRequest ticketRequest, CancellationToken cancellationToken)
        {
	        try
	        {
                var serviceRequest = Convert(ticketRequest);
                var response = await HttpService.Parking.CloseParkingAsync(serviceRequest, GetParameters(), cancellationToken).ConfigureAwait(false);
                var serviceEvent = AnalyticsTypesBuilder.CreateEvent(response, Marker.Empty, Server.Marker);
                return (ParkingEvent)serviceEvent;
            }
            catch (Exception e)
            {
                // Обертываем в специальный объект работы с исключением аналитики
                throw AnalyticsExceptionEx.WrapException(e);
            }
        }

        public async Task<IReadOnlyList<ParkingEvent>> DropAllCarsAsync(CloseAllParkingRequest ticketRequest, CancellationToken cancellationToken)
        {
            try
            {
                var serviceRequest = Convert(ticketRequest);
                var response = await HttpService.Parking.CloseAllParkingAsync(serviceRequest, GetParameters(), cancellationToken).ConfigureAwait(false);
                // Unlike the query methods, the cast here throws on a non-parking event instead of
                // skipping it, so one odd item fails the whole call.
                return response
                    .Select(x => AnalyticsTypesBuilder.CreateEvent(x, Marker.Empty, Server.Marker)).Select(x => (ParkingEvent)x)
                    .ToList();
            }
            catch (Exception e)
            {
                // Обертываем в специальный объект работы с исключением аналитики
                throw AnalyticsExceptionEx.WrapException(e);
            }
        }

        /// <summary>
        /// Groups goes to ReplaceNull directly, with no null check first, unlike the Parkings list
        /// in the find request.
        /// </summary>
        private static TelreRex.Analytics.SDK.CloseAllParkingRequest Convert(CloseAllParkingRequest ticketRequest)
        {
            return new TelreRex.Analytics.SDK.CloseAllParkingRequest
            {
                ExitTime = ticketRequest.ExitTime,
                Parkings = BuilderHelper.ReplaceNull(ticketRequest.Groups),
            };
        }

        /// <summary>
        /// Reads ticketRequest.Channel.Marker, so a null channel throws NullReferenceException,
        /// which the caller's catch wraps.
        /// </summary>
        private static TelreRex.Analytics.SDK.CloseParkingRequest Convert(CloseParkingTicketRequest ticketRequest)
        {
	        return new TelreRex.Analytics.SDK.CloseParkingRequest
	        {
		        ID = ticketRequest.ID,
				Exit = new TelreRex.Analytics.SDK.ParkingEventProperties
				{
					Timestamp = ticketRequest.Time,
					Channel = TypeConverters.ConvertMarker(ticketRequest.Channel.Marker),
				},
	        };
        }

        /// <summary>
        /// CarNumber and Channel are both dereferenced; a null in either throws, and AddCarAsync
        /// wraps that exception.
        /// </summary>
        private static TelreRex.Analytics.SDK.OpenParkingRequest Convert(OpenParkingTicketRequest request)
        {
	        return new TelreRex.Analytics.SDK.OpenParkingRequest
	        {
		        ParkingID = request.ParkingID,
				
				Number = request.CarNumber.Number,
				Country = request.CarNumber.Country,

                Enter = new TelreRex.Analytics.SDK.ParkingEventProperties
				{
					Timestamp = request.Time,
					Channel = TypeConverters.ConvertMarker(request.Channel.Marker),
				},
	        };
        }

        public async Task<IReadOnlyList<ParkingGroup>> GetParkingGroupsAsync(CancellationToken cancellationToken)
        {
	        try
	        {
                var parameters = GetParameters();
                var groups = await HttpService.Parking.GetAllParkingGroupsAsync(parameters, cancellationToken).ConfigureAwait(false);
                // A null group list from the service is returned as an empty array, not as an
                // error.
                if (groups == null)
                {
                    return Array.Empty<ParkingGroup>();
                }

                return groups.Select(Convert).ToList();
            }
            catch (Exception e)
            {
                // Обертываем в специальный объект работы с исключением аналитики
                throw AnalyticsExceptionEx.WrapException(e);
            }
        }

        /// <summary>
        /// Makes two round trips: find the newest ids up to Count, then load those events in full.
        /// </summary>
        public async Task<ParkingAppearanceResponse> GetRecentParkingEventsAsync(LastParkingRecognitionRequest request, CancellationToken cancellationToken)
        {
            if (request is null)
            {
                throw new ArgumentNullException(nameof(request));
            }

	        try
	        {
                // Only Count and descending order are set; every other filter keeps the default
                // value of FindParkingEventsRequest.
                var findReq = new FindParkingEventsRequest
                {
                    Count = request.Count,
                    OrderByDescending = true
                };
                // Exceptions from the nested calls have already been wrapped by them, and they
                // pass through WrapException again here.
                var findRes = await FindEventsAsync(findReq, cancellationToken).ConfigureAwait(false);
                var getReq = new GetParkingEventsRequest(findRes.Ids);
                return await GetEventsAsync(getReq, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Обертываем в специальный объект работы с исключением аналитики
                throw AnalyticsExceptionEx.WrapException(e);
            }
        }

        /// <summary>
        /// An instance method because each group is stamped with Server.Marker;
        /// GetParkingGroupsAsync passes it to Select as a method group.
        /// </summary>
        private ParkingGroup Convert(TelreRex.Analytics.SDK.ParkingGroup group)
        {
            return new ParkingGroup(group.ID, group.Name, Server.Marker);
        }

        #endregion

        #endregion
    }
}
