/*
 * Bridges this server's code-recognition and code-alarm queries to the analytics HTTP service.
 * Each public method checks its request and turns it into the SDK request type through a
 * ConvertRequest overload. It then calls the matching HttpService endpoint with parameters built
 * from Server and a ten-second timeout, and maps the SDK result back into the server's response
 * types. Every method except GetAlarmGroupsAsync rethrows failures through
 * AnalyticsExceptionEx.WrapException. GetRecentEventsAsync chains FindEventsAsync and then
 * GetEventsAsync, while lookups by id issue one read per id in turn and drop null replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using AnalyticsSdk = TelreRex.Analytics.SDK;

namespace TelreRex.AnalyticsServer.Reports;


public class CodeRecognitionBuilder : ICodeRecognition, ICodeSearch {
	private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);
	private AnalyticsServer Server { get; }
	private AnalyticServiceHttp HttpService { get; }
	/// <summary>
	/// Builds a new RequestParameters from AuthServerParameter on every call, so each HTTP request
	/// gets the current Server and the fixed RequestTimeout.
	/// </summary>
	private RequestParameters GetParameters() {
		return AuthServerParameter.GetParameters(Server, RequestTimeout);
	}

	/// <summary>
	/// Both dependencies are required; a null for either throws ArgumentNullException before any
	/// field is set.
	/// </summary>
	public CodeRecognitionBuilder(AnalyticsServer server, AnalyticServiceHttp httpService) {
		Server      = server ?? throw new ArgumentNullException(nameof(server));
		HttpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
	}
	public async Task<ObjectAppearanceIdResponse> FindEventsAsync(FindCodeEventsRequest request, CancellationToken cancellationToken) {
		if (request == null) throw new ArgumentNullException(nameof(request));
		try {
			var recognitionRequest = ConvertRequest(request);
			var result = await HttpService.CodeRecognition.FindCodeEventsAsync(recognitionRequest, GetParameters(), cancellationToken).ConfigureAwait(false);

			// The event ids from the SDK result are passed through unchanged, in the order the
			// service returned them.
			return new ObjectAppearanceIdResponse { Ids = result.Events };
		}
		catch (Exception ex) {
			throw AnalyticsExceptionEx.WrapException(ex, false);
		}
	}
	public async Task<CodeAppearanceResponse> GetEventsAsync(GetEventsRequest request, CancellationToken cancellationToken) {
		if (request == null) throw new ArgumentNullException(nameof(request));
		try {
			var recognitionRequest = ConvertRequest(request);
			var result = await HttpService.CodeRecognition.GetCodeEventsAsync(recognitionRequest,
				GetParameters(),
				cancellationToken).ConfigureAwait(false);
			// Each SDK event is mapped through Convert, keeping the service's order, so the
			// response holds one appearance per returned event.
			return new CodeAppearanceResponse { Appearances = result.Events.Select(Convert).ToList() };
		}
		catch (Exception ex) {
			throw AnalyticsExceptionEx.WrapException(ex, false);
		}
	}

	public async Task<CodeAppearanceResponse> GetRecentEventsAsync(LastCodeRecognitionRequest request, CancellationToken cancellationToken) {
		if (request == null) throw new ArgumentNullException(nameof(request));
		try {

			// Only Markers and Count are copied from the caller; the other search fields are left
			// as a new FindCodeEventsRequest has them, and OrderByDescending is forced to true.
			var findRequest = new FindCodeEventsRequest {
				Markers        = request.Markers,
				Count          = request.Count,
				OrderByDescending = true
			};
			// The search runs first to get ids, and those ids then drive the detail fetch, so the
			// result holds at most the events the search returned.
			var findResponse = await FindEventsAsync(findRequest, cancellationToken).ConfigureAwait(false);
			var getRequest   = new GetEventsRequest(findResponse.Ids, true);
			return await GetEventsAsync(getRequest, cancellationToken).ConfigureAwait(false);
		}
		catch (Exception ex) {
			throw AnalyticsExceptionEx.WrapException(ex, false);
		}
	}
	

	public async Task<CodeGroupsResponse> GetCodeGroupsAsync(GetCodeGroupRequest request, CancellationToken cancellationToken) {
		if (request == null) throw new ArgumentNullException(nameof(request));
		try {
			var codeGroupIds = request.Ids;
			var codeGroups   = new List<CodesGroup>();
			// Ids are read one after another with a separate HTTP call each, so N ids cost N round
			// trips. An empty Ids list yields an empty response.
			foreach (var id in codeGroupIds) {
				var codeGroup = await HttpService.CodesGroups.ReadAsync(id, GetParameters(), cancellationToken).ConfigureAwait(false);
				// Groups the service returns as null are skipped silently, so the response can be
				// shorter than the requested id list; for three ids with one missing, two groups
				// come back.
				if ( codeGroup != null )
					codeGroups.Add(new CodesGroup(codeGroup.Id, codeGroup.Name, codeGroup.Description));
			}
			return new CodeGroupsResponse(codeGroups);
		}
		catch (Exception ex) {
			throw AnalyticsExceptionEx.WrapException(ex, false);            
		}
	}


	public async Task<FindCodeAlarmResponse> FindAlarmEventsAsync(FindCodeAlarmEventsRequest request, CancellationToken cancellationToken) {
		if (request == null) throw new ArgumentNullException(nameof(request));
		try {
			var recognitionRequest = ConvertRequest(request);
			var result = await HttpService.CodeAlarmEvents.FindEventsAsync(recognitionRequest,
				GetParameters(),
				cancellationToken).ConfigureAwait(false);
				
			return new FindCodeAlarmResponse( result.Events );
		}
		catch (Exception ex) {
			throw AnalyticsExceptionEx.WrapException(ex, false);
		}
	}

	public async Task<CodeAlarmAppearanceResponse> GetAlarmEventsAsync(GetCodeAlarmEventsRequest request, CancellationToken cancellationToken) {
		if (request == null) throw new ArgumentNullException(nameof(request));
		try {
			var recognitionRequest = ConvertRequest(request);
			var result = await HttpService.CodeAlarmEvents.GetEventsAsync(recognitionRequest,
				GetParameters(),
				cancellationToken).ConfigureAwait(false);

			return new CodeAlarmAppearanceResponse(CreateEvents(result));
		}
		catch (Exception ex) {
			throw AnalyticsExceptionEx.WrapException(ex, false);
		}
	}
	public async Task<AlarmConditionGroupsResponse> GetAlarmGroupsAsync(CancellationToken cancellationToken) {
		// There is no try/catch here, so service exceptions reach the caller without going through
		// WrapException.
		var descriptions = (await HttpService.CodeAlarmConditions.ReadAllDescriptionsAsync(GetParameters(),
			cancellationToken).ConfigureAwait(false)).Select((x) => new AlarmConditionDescription(x.Id,x.Name,x.Description)).ToList();
		
		return new AlarmConditionGroupsResponse(descriptions);
	}

	/// <summary>
	/// EventName takes the runtime type name of the SDK event, so different subclasses of
	/// CodeRecognizedEventBase yield different names. Scene is built as a JPEG only when
	/// StoredImage is present and is null otherwise. ServerMarker is always this server's marker.
	/// </summary>
	private CodeAppearance Convert(AnalyticsSdk.CodeRecognizedEventBase recognizedEvent) {
		return new CodeAppearance {
			ID = recognizedEvent.ID,
			EventName 	   = recognizedEvent.GetType().Name,
			StartTime      = recognizedEvent.Timestamp,
			Code           = recognizedEvent.Text,
			RecognitionState          = GetRecognitionState(recognizedEvent),
			SourceMarker  = TypeConverters.ConvertMarker(recognizedEvent.ChannelUuid),
			ServerMarker  = Server.Marker,
			Scene         = recognizedEvent.StoredImage != null ? VideoMessageFactory.CreateJpeg(recognizedEvent.StoredImage.Content) : null
		};
	}
	/// <summary>
	/// NotFound is checked before IsRecognized, so an event with both flags set reports NotFound;
	/// an event with neither flag reports NotRecognized.
	/// </summary>
	private static RecognitionState GetRecognitionState(AnalyticsSdk.CodeRecognizedEventBase ev) {
		if ( ev.IsNotFound ) {
			return RecognitionStates.NotFound;
		}
		if( ev.IsRecognized ) {
			return RecognitionStates.Recognized;
		}
		return RecognitionStates.NotRecognized;
	}
	
	/// <summary>Создает список сигналов тревоги из ответа</summary>
	private List<CodeAlarmEvent> CreateEvents(AnalyticsSdk.GetCodeAlarmEventsResponse response) {
		// Each built event is given Marker.Empty as its first marker and cast to CodeAlarmEvent;
		// any other type returned by the builder makes the cast throw InvalidCastException.
		return response.Events.Select(x => (CodeAlarmEvent)AnalyticsTypesBuilder.CreateEvent(x, Marker.Empty, Server.Marker)).ToList();
	}
	private static AnalyticsSdk.GetCodeAlarmEventsRequest ConvertRequest(GetCodeAlarmEventsRequest request) {
		var recognitionRequest = new AnalyticsSdk.GetCodeAlarmEventsRequest();
		recognitionRequest.Events = request.Ids;
		recognitionRequest.WithImages = request.WithImages;
		return recognitionRequest;
	}
	private static AnalyticsSdk.FindCodeEventsRequest ConvertRequest(FindCodeEventsRequest request) {
		// The Code and IsFound criteria are turned into SDK filter rules by BuilderHelper before
		// the request object is filled.
		var filters = BuilderHelper.ConvertToRule(request.Code);
		var states  = BuilderHelper.ConvertToRule(request.IsFound);

		var recognitionRequest = new AnalyticsSdk.FindCodeEventsRequest();
		recognitionRequest.StartTime  = request.StartTime.AsUnspecified();
		recognitionRequest.EndTime    = request.EndTime.AsUnspecified();
		// Each server marker is converted to the SDK form separately, so the SDK list has the same
		// length and order as request.Markers.
		recognitionRequest.Markers    = request.Markers.Select(x => TypeConverters.ConvertMarker(x)).ToList();
		recognitionRequest.Filters    = filters;
		recognitionRequest.States     = states;
		recognitionRequest.Count      = request.Count;
		recognitionRequest.OrderByDescending = request.OrderByDescending;

		return recognitionRequest;
	}
	private static AnalyticsSdk.GetCodeEventsRequest ConvertRequest(GetEventsRequest request) {
		var recognitionRequest = new AnalyticsSdk.GetCodeEventsRequest();
		recognitionRequest.Events     = request.Ids;
		recognitionRequest.WithImages = request.WithImages;
		return recognitionRequest;
	}
	/// <summary>
	/// Takes the base request type, which is why the FindCodeAlarmEventsRequest passed by
	/// FindAlarmEventsAsync binds to this overload.
	/// </summary>
	private static AnalyticsSdk.FindCodeAlarmEventsRequest ConvertRequest(FindAlarmEventsRequestBase request) {
		var result = new global::TelreRex.Analytics.SDK.FindCodeAlarmEventsRequest();
		result.CodesIds      = request.CodesIds;
		result.ConditionsIds = request.ConditionsIds;
		result.StartTime     = request.StartTime.AsUnspecified();
		result.EndTime       = request.EndTime.AsUnspecified();
		result.Count         = request.Count;
		result.OrderByDescending = request.OrderByDescending;
		return result;
	}

	public async Task<CodeResponse> GetCodeAsync(GetCodeRequest request, CancellationToken cancellationToken) {
		if (request == null) throw new ArgumentNullException(nameof(request));
		try {
			var ids   = request.Ids;
			var codes = new List<AlarmCodeDescription>();
			foreach (var id in ids) {
				// As with code groups, ids are fetched one by one and any null reply is dropped;
				// CodeValue is carried into each AlarmCodeDescription along with id, name and
				// description.
				var code = await HttpService.CodeRecognized.ReadAsync(id, GetParameters(), cancellationToken).ConfigureAwait(false);
				if ( code != null )
					codes.Add(new AlarmCodeDescription(code.Id,code.Name,code.Description, code.CodeValue));
			}
			return new CodeResponse(codes);
		}
		catch (Exception ex) {
			throw AnalyticsExceptionEx.WrapException(ex, false);            
		}
	}
}
