/*
 * Translates person-checkpoint schedules and sessions between client SDK models and the analytics
 * server's HTTP service. The schedule methods (create, read, update, delete) make one HTTP call
 * per item and turn exceptions into response-status objects instead of throwing. The session and
 * event methods first check a server feature flag, then rethrow failures wrapped. Schedule
 * responses become client settings through CreateModelSettings, and sessions become client events
 * through ConvertCheckpointSession. Recent sessions become analytics events through a converter
 * built from the same server instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using TelreRex.UICommon;
using AnalyticsEvent = TelreRex.Client.SDK.AnalyticsEvent;
using GetPersonCheckpointsSessionsResponse = TelreRex.Client.SDK.GetPersonCheckpointsSessionsResponse;
using IServer = TelreRex.Client.SDK.IServer;
using PersonCheckpointEvent = TelreRex.Client.SDK.PersonCheckpointEvent;
using SessionStatus = TelreRex.Analytics.SDK.SessionStatus;

#pragma warning disable CA2007

namespace TelreRex.AnalyticsServer.Reports;

public class PersonCheckpointSettingsBuilder(AnalyticsServer server, AnalyticServiceHttp httpService)
    : IPersonCheckpoints
{
    private readonly AnalyticsEventConverter _eventConverter = new(server);

    private AnalyticsServer Server { get; } = server ?? throw new ArgumentNullException(nameof(server));
    private AnalyticServiceHttp HttpService { get; } = httpService ?? throw new ArgumentNullException(nameof(httpService));

    /// <summary>
    /// Evaluated on every access, so each session or event call re-queries the server's feature
    /// support rather than caching it.
    /// </summary>
    private bool PersonCheckpointSupported => AnalyticsServerFeatures.IsPersonCheckpointConditionsSupported(Server);

    public async Task<GetPersonCheckpointSettingsResponse> CreateSettingsAsync(
        IReadOnlyList<PersonCheckpointsSettings> settingsToCreate, CancellationToken cancellationToken)
    {
        // Holds only schedules confirmed by the server; it is discarded on any failure, because
        // every catch path returns an empty list.
        var personCheckpointConditions = new List<PersonCheckpointsSettings>();

        try
        {
            foreach (var condition in settingsToCreate)
            {
                // The request always carries an empty group list here, whatever condition.Groups
                // holds, while UpdateSettingsAsync sends the groups.
                var shedule = new CheckpointScheduleRequest(TypeConverters.ConvertMarker(condition.Marker), [], condition.Range.Start, condition.Range.End, RecognitionHelper.ToSDKDaysOfWeek(condition.DaysOfWeek));

                // Schedules are created one at a time, so if the third of five requests fails, the
                // first two already exist on the server even though the caller receives an empty
                // failed response.
                var createdSchedule = await HttpService.PersonCheckpointEvents.CreateAsync(shedule, cancellationToken)
                    .ConfigureAwait(false);

                personCheckpointConditions.Add(CreateModelSettings(createdSchedule));
            }

            return new GetPersonCheckpointSettingsResponse(personCheckpointConditions, new SuccessResponse());
        }
        catch (TaskCanceledException) { }
        catch (OperationCanceledException) { }
        catch (ConnectFailureException) { }
        catch (HttpTimeoutException) { }
        catch (NotAuthException)
        {
            // Authorization failure is the only case reported distinctly; cancellation, connection
            // failure and timeout fall through silently to the failed response below.
            return new GetPersonCheckpointSettingsResponse([], new AccessDeniedResponse());
        }
        catch (Exception e)
        {
            // Unexpected exceptions are written to the console before falling through to the
            // failed response.
            Console.WriteLine(e);
        }

        // Reached after any swallowed exception, including cancellation, so callers cannot tell
        // cancellation from other failures by the status alone.
        return new GetPersonCheckpointSettingsResponse([], new FailedResponse());
    }

    public async Task<GetPersonCheckpointSettingsResponse> GetSettingsAsync(bool withDeleted, CancellationToken cancellationToken)
    {
        var personCheckpointSettings = new List<PersonCheckpointsSettings>();

        try
        {
            // Deleted schedules are filtered out here unless withDeleted is set.
            var response = (await HttpService.PersonCheckpointEvents.ReadAllAsync(cancellationToken))
                .Where(x => withDeleted || !x.IsDeleted);

            // Iterating here runs the deferred Where filter, so a mapping error thrown mid-loop
            // leaves the settings converted so far in the list.
            foreach (var item in response)
            {
                var setting = CreateModelSettings(item);
                personCheckpointSettings.Add(setting);
            }

            return new GetPersonCheckpointSettingsResponse(personCheckpointSettings, new SuccessResponse());
        }
        catch (TaskCanceledException) { }
        catch (OperationCanceledException) { }
        catch (Exception) { }

        // Unlike the other settings methods, every exception, including authorization failure,
        // ends here, and any partially filled list is returned with the failed status.
        return new GetPersonCheckpointSettingsResponse(personCheckpointSettings, new FailedResponse());
    }

    public async Task<IResponseStatus> UpdateSettingsAsync(IReadOnlyList<PersonCheckpointsSettings> conditionsToUpdate, CancellationToken cancellationToken)
    {
        try
        {
            foreach (var setting in conditionsToUpdate)
            {
                // Each update resends the full schedule, groups included, keyed by the setting's
                // ID.
                var scheduleRequest = new CheckpointScheduleRequest(TypeConverters.ConvertMarker(setting.Marker), setting.Groups, setting.Range.Start, setting.Range.End, RecognitionHelper.ToSDKDaysOfWeek(setting.DaysOfWeek));

                await HttpService.PersonCheckpointEvents.UpdateAsync(setting.ID, scheduleRequest, cancellationToken).
                    ConfigureAwait(false);
            }

            return new SuccessResponse();
        }
        catch (TaskCanceledException) { }
        catch (OperationCanceledException) { }
        catch (UpdateRunningConditionException)
        {
            // The server refused to change a schedule whose checkpoint is running; updates earlier
            // in the list have already been applied.
            return new CheckpointRunningResponse();
        }
        catch (NotAuthException)
        {
            return new AccessDeniedResponse();
        }
        catch (Exception) { }

        // Connection failures and timeouts are not caught by name here but still end as a failed
        // response through the general catch.
        return new FailedResponse();
    }

    public async Task<IResponseStatus> DeleteSettingsAsync(IReadOnlyList<PersonCheckpointsSettings> conditionsToRemove, CancellationToken cancellationToken)
    {
        try
        {
            foreach (var condition in conditionsToRemove)
            {
                // Deletions are sent sequentially and stop at the first failure, leaving earlier
                // schedules already deleted.
                await HttpService.PersonCheckpointEvents.DeleteAsync(condition.ID, cancellationToken).ConfigureAwait(false);
            }

            return new SuccessResponse();
        }
        catch (TaskCanceledException) { }
        catch (OperationCanceledException) { }
        catch (ConnectFailureException) { }
        catch (HttpTimeoutException) { }
        catch (NotAuthException)
        {
            return new AccessDeniedResponse();
        }
        catch (Exception) { }

        return new FailedResponse();
    }

    public async IAsyncEnumerable<AnalyticsEvent> GetRecentEvents(GetRecentCheckpointRequest request, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        if (!PersonCheckpointSupported)
        {
            // An unsupported server yields an empty sequence rather than an error.
            yield break;
        }

        // Collected fully before yielding because C# forbids yield return inside a try block that
        // has a catch clause, so errors can only be wrapped while the list is filled.
        List<PersonCheckpointSession> events;
        try
        {
            // Running sessions are queried for the requested window; with a 08:00–10:00 request,
            // the running query uses 08:00–10:00 and the processed query below uses everything up
            // to 08:00.
            var filter = new FindPersonCheckpointsSessionsRequest
            {
                Channels = [TypeConverters.ConvertMarker(request.Channel)],
                StartTime = request.StartTime,
                EndTime = request.EndTime,
                SessionStatus = SessionStatus.Running
            };

            var openResponse = await HttpService.PersonCheckpointEvents.FindAllPersonCheckpoints(filter, cancellationToken).ConfigureAwait(false);

            var filterClosed = new FindPersonCheckpointsSessionsRequest
            {
                Channels = [TypeConverters.ConvertMarker(request.Channel)],
                StartTime = DateTime.MinValue,
                EndTime = request.StartTime,
                SessionStatus = SessionStatus.Processed
            };

            var closedResponse = await HttpService.PersonCheckpointEvents.FindAllPersonCheckpoints(filterClosed, cancellationToken).ConfigureAwait(false);

            // Union drops sessions returned by both queries using the session type's default
            // equality.
            events = openResponse.Sessions.Union(closedResponse.Sessions).Distinct().ToList();
        }
        catch (Exception exception)
        {
            throw exception.WrapException();
        }

        // Events the converter maps to null are dropped, and the x! step only narrows the nullable
        // type for the array.
        var convertedEvents = events.Select(x => new ReceivedEvent(x))
            .Select(x => _eventConverter.Convert(x))
            .Where(x => x != null)
            .Select(x => x!)
            .ToArray();

        foreach (var @event in convertedEvents)
        {
            yield return @event;
        }
    }

    public async Task<GetPersonCheckpointsSessionsResponse> GetSessionsEventsAsync(GetPersonCheckpointSessionsEventsRequest request, CancellationToken cancellationToken)
    {
        if (!PersonCheckpointSupported)
        {
            // The feature check comes before the null check, so a null request on an unsupported
            // server returns an empty response instead of throwing.
            return new GetPersonCheckpointsSessionsResponse();
        }

        ArgumentNullException.ThrowIfNull(request);

        try
        {
            var filter = new FindPersonCheckpointsSessionsRequest
            {
                Channels = request.Channels.Select(x => TypeConverters.ConvertMarker(x)).ToList(),
                StartTime = request.StartTime,
                EndTime = request.EndTime,
                SessionStatus = (SessionStatus)(byte)request.Status
            };

            var response = await HttpService.PersonCheckpointEvents.FindAllPersonCheckpoints(filter, cancellationToken).ConfigureAwait(false);

            return new GetPersonCheckpointsSessionsResponse
            {
                Events = response.Sessions.Select(ConvertCheckpointSession).ToList()
            };
        }
        catch (Exception exception)
        {
            throw exception.WrapException();
        }
    }

    public async Task<bool> UpdateEventAsync(UpdatePersonCheckpointEventRequest request, CancellationToken cancellationToken)
    {
        if (!PersonCheckpointSupported)
        {
            return false;
        }

        try
        {
            var modifyRequest = new ModifyPersonCheckpointRequest
            {
                Description = request.Description,
                AbsenceReason = (AbsenceReason)request.ReasonsAbsence,
                ChangeTime = DateTime.SpecifyKind(request.LastDateChange, DateTimeKind.Unspecified)
            };

            return await HttpService.PersonCheckpointEvents.UpdateEvent(request.SessionId, request.EventId, modifyRequest, cancellationToken)
                .ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            // Passing the cancellation flag lets the wrapper treat a failure caused by a cancelled
            // token differently from other errors.
            throw exception.WrapException(cancellationToken.IsCancellationRequested);
        }
    }

    private PersonCheckpointSessionEvent ConvertCheckpointSession(PersonCheckpointSession session)
    {
        // Every nested event gets the session's channel and this server's marker, since the
        // individual SDK events carry no channel of their own.
        return new PersonCheckpointSessionEvent(TypeConverters.ConvertMarker(session.ChannelUuid), Server.Marker)
        {
            ID = session.ID,
            Events = session.Events.Select(x => new PersonCheckpointEvent(TypeConverters.ConvertMarker(session.ChannelUuid), Server.Marker)
            {
                Processed = x.Processed,
                TraceId = x.TraceId,
                PersonId = x.PersonId,
                Description = x.Description,
                ReasonsAbsence = (ReasonsAbsence)x.AbsenceReason,
                LastDateChange = x.LastDateChange,
                RecognitionTime = x.RecognitionTime
            }).ToList(),
            Start = session.StartTime,
            End = session.EndTime,
            Processed = session.Processed
        };
    }

    /// <summary>
    /// Rebuilds a client settings object from a server schedule, keeping the server-assigned ID and
    /// deleted flag so later updates and deletes can address it.
    /// </summary>
    private PersonCheckpointsSettings CreateModelSettings(CheckpointScheduleResponse personCheckpointSetting)
    {
        var condition = new PersonCheckpointsSettings(personCheckpointSetting.Id) { Server = Server };
        condition.UpdateData(TypeConverters.ConvertMarker(personCheckpointSetting.Channel), new TimeRange(personCheckpointSetting.StartTime, personCheckpointSetting.EndTime),
            RecognitionHelper.ToCommonDaysOfWeek(personCheckpointSetting.DaysOfWeek), personCheckpointSetting.PersonGroups, personCheckpointSetting.IsDeleted);

        return condition;
    }
    /// <summary>
    /// Forwards to the same shared converter that GetRecentEvents uses.
    /// </summary>
    private AnalyticsEvent? Convert(ReceivedEvent x) => _eventConverter.Convert(x);
}
