/*
 * Adapts the client face-recognition interface to the analytics server's HTTP face-recognition
 * service. Each public method converts a client request into a server request, calls
 * HttpService.FaceRecognition with per-call connection parameters, and converts the reply back,
 * tagging appearances and persons with Server.Marker. Failures are rethrown through
 * AnalyticsExceptionEx.WrapException; several methods first turn any failure that happens after
 * cancellation into OperationCanceledException. Searches use a two-minute timeout, and the other
 * calls use a twenty-second one. When the server lacks face pagination, FindPersonsIdAsync caches
 * its whole result in _lastEventsResponse and GetPersonsPartAsync serves pages from it, so those
 * calls must run in that order and within about a minute.
 */
#nullable enable
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ObjectAppearance = TelreRex.Client.SDK.ObjectAppearance;
using ObjectAppearanceRequest = TelreRex.Client.SDK.ObjectAppearanceRequest;
using ObjectSearchRequest = TelreRex.Client.SDK.ObjectSearchRequest;
using GetEventsRequest = TelreRex.Client.SDK.GetEventsRequest;
using GetPersonsRequest = TelreRex.Client.SDK.GetPersonsRequest;

namespace TelreRex.AnalyticsServer.Reports;

/// <summary>
/// Построитель отчетов распознавания лиц
/// </summary>
public class RecognitionFaceBuilder : IFaceRecognition
{
    /// <summary>
    /// Holds the full result of the latest non-paginated person search for this instance.
    /// FindPersonsIdAsync writes it, GetPersonsPartAsync reads it and ForgetEventsDelayed clears
    /// it. Only one result is kept, so a newer search replaces the older one for every caller
    /// sharing this builder.
    /// </summary>
    private ObjectAppearanceResponse? _lastEventsResponse;

    /// <summary>
    /// Used only by GetSearchParameters, so FindPersonsAsync and both FindSimilarPersonsAsync
    /// overloads get this longer limit. Every other call uses RequestTimeout through GetParameters.
    /// </summary>
    private static readonly TimeSpan SearchOperationTimeout = TimeSpan.FromMinutes(2);
    private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(20);

    private AnalyticsServer Server { get; }

    private AnalyticServiceHttp HttpService { get; }

    public RecognitionFaceBuilder(AnalyticsServer server, AnalyticServiceHttp httpService)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
        HttpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
    }

    /// <summary>
    /// The server request carries only the time window and the first person of the filter. Any
    /// further persons, markers and attribute filters in the request are not sent. A null or empty
    /// person list leaves ObjectID null.
    /// </summary>
    private async Task<ObjectAppearanceResponse> FindPersonsAsync(ObjectAppearanceRequest request, CancellationToken cancellationToken)
    {
        var serverRequest = new FindPersonRequest
        {
            StartTime = request.StartTime.AsUnspecified(),
            EndTime = request.EndTime.AsUnspecified(),
            ObjectID = request.PersonFilter?.Persons?.FirstOrDefault()
        };

        try
        {
            var list = await HttpService.FaceRecognition.FindPersonAsync(serverRequest, GetSearchParameters(), cancellationToken).ConfigureAwait(false);
            return Convert(list);
        }
        catch (Exception ex)
        {
            // This method has no cancellation filter, so a cancelled call also surfaces as a
            // wrapped analytics exception.
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    public async Task<PersonDataResponse> GetPersonAsync(string recognitionPersonID, bool withPhoto, CancellationToken cancellationToken)
    {
        try
        {
            var request = new GetPersonRequest
            {
                PersonId = recognitionPersonID,
                WithPhoto = withPhoto
            };

            var person = await HttpService.FaceRecognition.GetPersonAsync(request, GetParameters(), cancellationToken).ConfigureAwait(false);
            return new PersonDataResponse
            {
                Person = Convert(person)
            };
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    /// <summary>
    /// Searches for faces similar to an existing trajectory. Each marker goes through
    /// ConvertMarker, and null results are kept in the list, unlike in the recent-events conversion
    /// at the end of the class.
    /// </summary>
    public async Task<ObjectAppearanceResponse> FindSimilarPersonsAsync(ObjectSearchRequest request, CancellationToken cancellationToken)
    {
        var serverRequest = new Analytics.SDK.ObjectSearchRequest
        {
            StartTime = request.StartTime.AsUnspecified(),
            EndTime = request.EndTime.AsUnspecified(),
            TrajectoryID = request.TrajectoryID,
            Confidence = request.Confidence,
            Markers = request.Markers.Select(r => TypeConverters.ConvertMarker(r)).ToList(),
            WithImages = request.WithImages
        };

        try
        {
            var list = await HttpService.FaceRecognition.SearchPersonAsync(serverRequest, GetSearchParameters(), cancellationToken).ConfigureAwait(false);
            return Convert(list);
        }
        catch (Exception ex) when (cancellationToken.IsCancellationRequested)
        {
            // When the token is cancelled, whatever the HTTP call threw is replaced by a plain
            // OperationCanceledException, so callers see a cancellation rather than a wrapped
            // server error. The original message is dropped here; the photo overload keeps it.
            throw new OperationCanceledException();
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    /// <summary>
    /// Builds the same server request as the trajectory overload, but supplies Photo instead of
    /// TrajectoryID.
    /// </summary>
    public async Task<ObjectAppearanceResponse> FindSimilarPersonsAsync(PhotoSearchRequest request, CancellationToken cancellationToken)
    {
        var serverRequest = new Analytics.SDK.ObjectSearchRequest
        {
            StartTime = request.StartTime.AsUnspecified(),
            EndTime = request.EndTime.AsUnspecified(),
            Photo = request.Photo,
            Confidence = request.Confidence,
            Markers = request.Markers.Select(r => TypeConverters.ConvertMarker(r)).ToList(),
            WithImages = request.WithImages
        };

        try
        {
            var list = await HttpService.FaceRecognition.SearchPersonAsync(serverRequest, GetSearchParameters(), cancellationToken).ConfigureAwait(false);
            return Convert(list);
        }
        catch (Exception ex) when (cancellationToken.IsCancellationRequested)
        {
            throw new OperationCanceledException(ex.Message);
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    public async Task<GroupListResponse> GetGroupListAsync(CancellationToken cancellationToken)
    {
        try
        {
            // Each group is converted together with Server, so the result is tied to this server.
            var groups = await HttpService.FaceRecognition.GetAllGroupsAsync(GetParameters(), cancellationToken).ConfigureAwait(false);
            return new GroupListResponse
            {
                Groups = groups.Select(x => RecognitionHelper.ToGroupList(x, Server)).ToList()
            };
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    /// <summary>
    /// These flags are recomputed from Server on every access. Each call therefore takes the branch
    /// that matches the server's features at that moment.
    /// </summary>
    private bool FacePaginationSupported => AnalyticsServerFeatures.FacePaginationSupported(Server);

    private bool ExtendedFaceSearchSupported => AnalyticsServerFeatures.ExtendedFaceSearchSupported(Server);

    private bool FaceAttributesModificationSupported => AnalyticsServerFeatures.FaceAttributesModificationSupported(Server);

    public async Task<ObjectAppearanceIdResponse> FindPersonsIdAsync(ObjectAppearanceRequest request, CancellationToken cancellationToken)
    {
        try
        {
            if (!FacePaginationSupported)
            {
                // Without pagination, the whole result set is fetched at once. Only the IDs are
                // returned now, and the full appearances are kept for GetPersonsPartAsync.
                var response = await FindPersonsAsync(request, cancellationToken).ConfigureAwait(true);
                var ids = response.Appearances.Select(x => x.ID).ToList();

                // The response is published atomically, so a concurrent GetPersonsPartAsync sees
                // either the previous response or this one as a whole.
                Interlocked.Exchange(ref _lastEventsResponse, response);

                // Pages requested more than one minute after this search find an empty cache and
                // get no appearances.
                ForgetEventsDelayed(response, TimeSpan.FromMinutes(1));

                return new ObjectAppearanceIdResponse
                {
                    Ids = ids
                };
            }

            // With pagination, the server itself returns the trace IDs and serves pages later, so
            // the cache is not touched.
            var tracesResponse = await HttpService.FaceRecognition.FindEventsAsync(ConvertRequest(request), GetParameters(), cancellationToken).ConfigureAwait(false);
            return new ObjectAppearanceIdResponse
            {
                Ids = tracesResponse.Traces
            };
        }
        catch (Exception ex) when (cancellationToken.IsCancellationRequested)
        {
            throw new OperationCanceledException();
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    /// <summary>
    /// Очищает кешированные события через определённое время.
    /// </summary>
    /// <param name="events">Ожидающие запросы.</param>
    /// <param name="delay">Задержка перед очисткой кеша.</param>
    private void ForgetEventsDelayed(ObjectAppearanceResponse events, TimeSpan delay)
    {
        // The clearing task is not awaited and gets no cancellation token, so the delay always
        // runs to its end. Example: search A runs at 0 s and search B at 30 s. A's timer fires at
        // 60 s, finds B and leaves it in place. B's timer then clears the cache at 90 s.
        Task.Run(async () =>
        {
            await Task.Delay(delay).ConfigureAwait(false);

            // Очистка при неизменённом значении события.
            Interlocked.CompareExchange(ref _lastEventsResponse, null, events);
        });
    }

    /// <summary>
    /// Returns the full appearances for a page of IDs from FindPersonsIdAsync. It reads the cache
    /// without pagination and asks the server with pagination.
    /// </summary>
    public async Task<ObjectAppearanceResponse> GetPersonsPartAsync(GetEventsRequest request, CancellationToken cancellationToken)
    {
        try
        {
            if (!FacePaginationSupported)
            {
                // The field is read once into a local, so a concurrent clear between the null
                // check and the filtering cannot cause a null dereference.
                var response = _lastEventsResponse;
                if (response != null)
                {
                    // Results follow the cache's order, not the order of request.Ids. IDs missing
                    // from the cache are silently skipped, and a duplicated ID still yields its
                    // appearance only once.
                    var appearances = response.Appearances.Where(x => request.Ids.Contains(x.ID)).ToList();

                    return new ObjectAppearanceResponse
                    {
                        Appearances = appearances
                    };
                }

                // The cache may never have been filled, or may already have been cleared. In both
                // cases the call returns an empty list instead of failing.
                return new ObjectAppearanceResponse
                {
                    Appearances = Array.Empty<ObjectAppearance>()
                };
            }

            // Each server trace is converted and tagged with Server.Marker.
            var list = await HttpService.FaceRecognition.GetEventsAsync(ConvertRequest(request), GetParameters(), cancellationToken).ConfigureAwait(false);
            return Convert(list.Traces);
        }
        catch (Exception ex) when (cancellationToken.IsCancellationRequested)
        {
            throw new OperationCanceledException();
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    /// <summary>
    /// Builds the search parameters straight from Server.ServerUri and Server.ServerUser with the
    /// long search timeout. All other calls use AuthServerParameter instead.
    /// </summary>
    private RequestParameters GetSearchParameters()
    {
        return new RequestParameters
        {
            ServerAddress = Server.ServerUri,
            Timeout = SearchOperationTimeout,
            User = Server.ServerUser
        };
    }

    private RequestParameters GetParameters()
    {
        return AuthServerParameter.GetParameters(Server, RequestTimeout);
    }

    /// <summary>
    /// The IDs are copied into a new list for the paginated events request.
    /// </summary>
    private static ObjectByPageAppearanceRequest ConvertRequest(GetEventsRequest request)
    {
        return new ObjectByPageAppearanceRequest
        {
            Traces = request.Ids.ToList(),
            WithImages = request.WithImages
        };
    }

    /// <summary>
    /// Without extended search, the request carries only the time window and the first person, as
    /// in FindPersonsAsync. With it, results come newest first, and markers plus person, mask, age
    /// range, emotion and gender filters are added. Each rule is built by BuilderHelper from the
    /// client fields.
    /// </summary>
    private FindFacesRequest ConvertRequest(ObjectAppearanceRequest request)
    {
        if (!ExtendedFaceSearchSupported)
        {
            return new FindFacesRequest
            {
                StartTime = request.StartTime.AsUnspecified(),
                EndTime = request.EndTime.AsUnspecified(),
                ObjectID = request.PersonFilter?.Persons?.FirstOrDefault()
            };
        }

        return new FindFacesRequest
        {
            StartTime = request.StartTime.AsUnspecified(),
            EndTime = request.EndTime.AsUnspecified(),
            OrderByDescending = true,
            Markers = request.Markers.Select(x => TypeConverters.ConvertMarker(x)).ToList(),
            Filters = new FindFaceFilters
            {
                Persons = request.PersonFilter == null ? null : Convert(request.PersonFilter),
                Mask = BuilderHelper.CreateHavingMaskRule(request.HasMask),
                Age = BuilderHelper.CreateAgeRule(request.AgeFrom, request.AgeTo),
                Emotion = BuilderHelper.CreateEmotionRule(request.Emotion),
                Gender = BuilderHelper.CreateGenderRule(request.Gender)
            }
        };
    }

    /// <summary>
    /// AllKnownPersons is a nullable flag compared with true, so null and false both take the
    /// include path with the listed persons. With true, any listed persons are ignored and only the
    /// unrecognized-face ID is excluded.
    /// </summary>
    private static IncludeExcludeRule<string> Convert(PersonFilter personFilter)
    {
        if (personFilter.AllKnownPersons == true)
        {
            return new IncludeExcludeRule<string>
            {
                // Исключить нераспознанные лица
                Exclude = new List<string> { Guid.Empty.ToString("N") }
            };
        }

        return new IncludeExcludeRule<string>
        {
            Include = BuilderHelper.ReplaceNull(personFilter.Persons)
        };
    }

    public async Task<PersonsDataResponse> GetAllPersonsAsync(GetPersonsRequest request, CancellationToken cancellationToken)
    {
        try
        {
            // Lists every person the server knows, with the short timeout. No filtering is applied
            // here.
            var list = await HttpService.FaceRecognition.GetAllPersonsAsync(GetParameters(), cancellationToken).ConfigureAwait(false);
            return new PersonsDataResponse
            {
                Persons = Convert(list)
            };
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    public async Task<EditRecognitionResponse> EditRecognitionAsync(EditRecognitionRequest request, CancellationToken cancellationToken)
    {
        try
        {
            var result = await HttpService.FaceRecognition.EditRecognitionAsync(ToEditRecognitionRequest(request), GetParameters(), cancellationToken).ConfigureAwait(false);

            // The server reports the edit as a boolean. A false result becomes an exception, which
            // the catch below wraps like any transport failure.
            if (!result)
                throw new Exception("Не удалось изменить данные о событии.");

            return new EditRecognitionResponse();
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    public async Task<EditFaceAttributesResponse> EditAttributesAsync(EditFaceAttributesRequest request, CancellationToken cancellationToken)
    {
        try
        {
            // When the server cannot modify attributes, or the request carries no value, nothing
            // is sent. A success response is still returned, so callers cannot tell a skipped edit
            // from an applied one.
            if (FaceAttributesModificationSupported && request.HasValue)
            {
                var result = await HttpService.FaceRecognition.EditFaceAttributesAsync(ToEditAttributesRequest(request), GetParameters(), cancellationToken).ConfigureAwait(false);
                if (!result)
                    throw new Exception("Не удалось изменить данные о событии.");
            }

            return new EditFaceAttributesResponse();
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    public async Task<PersonDataResponse> AddPersonAsync(AddPersonRequest request, CancellationToken cancellationToken)
    {
        try
        {
            var addPersonRequest = Convert(request);
            // The server answers with the stored person, which is converted back so the caller
            // gets server-side fields such as PersonID and AddedDate.
            var result = await HttpService.FaceRecognition.AddPersonAsync(addPersonRequest, GetParameters(), cancellationToken);
            return new PersonDataResponse
            {
                Person = Convert(result)
            };
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    /// <summary>
    /// Gender and emotion go through their converters, while mask and age are copied as they are.
    /// </summary>
    private static ModifyAttributesRequest ToEditAttributesRequest(EditFaceAttributesRequest request)
    {
        return new ModifyAttributesRequest
        {
            TraceID = request.TraceID,
            Mask = request.HasMask,
            Gender = GenderConverters.Convert(request.Gender),
            Emotion = EmotionConverters.Convert(request.Emotion),
            Age = request.Age
        };
    }

    public FaceRecognizerFeatures GetRecognizerFeatures()
    {
        // The features are read directly from Server on each call, so they match the branches the
        // private flags select.
        return new FaceRecognizerFeatures(AnalyticsServerFeatures.ExtendedFaceSearchSupported(Server), 
            AnalyticsServerFeatures.FaceAttributesModificationSupported(Server));
    }

    public async Task<ObjectAppearanceResponse> GetLastRecognitionAsync(LastFaceRecognitionRequest request, CancellationToken cancellationToken)
    {
        try
        {
            // The count and markers set how many recent events are requested and from which
            // sources.
            var analyticsRequest = Convert(request);
            var events = await HttpService.FaceRecognition.GetRecentEventsAsync(analyticsRequest, GetParameters(), cancellationToken).ConfigureAwait(false);
            return Convert(events);
        }
        catch (Exception ex)
        {
            throw AnalyticsExceptionEx.WrapException(ex);
        }
    }

    /// <summary>
    /// Converts each person in order through the single-person overload below.
    /// </summary>
    private IReadOnlyList<PersonInfo> Convert(IReadOnlyList<PersonData> persons)
    {
        return persons.Select(Convert).ToList();
    }

    /// <summary>
    /// Source is set to this server's marker, and groups are converted with Server, so persons from
    /// several servers can be told apart. The photo is wrapped as JPEG data through
    /// VideoMessageFactory.
    /// </summary>
    private PersonInfo Convert(PersonData person)
    {
        return new PersonInfo
        {
            PersonID = person.PersonID,
            Birthday = person.Birthdate,
            GroupList = person.Groups.Select(x => RecognitionHelper.ToGroupList(x, Server)).ToList(),
            Information = person.Information,
            Name = person.FirstName,
            Surname = person.LastName,
            Patronymic = person.MiddleName,
            Gender = RecognitionHelper.ToGender(person.Gender),
            PhotoData = VideoMessageFactory.CreateJpeg(person.Photo),
            AddedDate = person.AddedAt,
            IsDeleted = person.IsDeleted,
            Source = Server.Marker
        };
    }

    /// <summary>
    /// Maps the client fields onto the server person, renaming name, surname and patronymic to
    /// first, last and middle name. Each group is converted with RecognitionHelper.ToPersonGroup.
    /// </summary>
    private static PersonData Convert(AddPersonRequest person)
    {
        return new PersonData
        {
            FirstName = person.Name,
            LastName = person.Surname,
            Information = person.Information, 
            MiddleName = person.Patronymic,
            Birthdate = person.Birthday,
            Gender = RecognitionHelper.ToGender(person.Gender),
            Groups = person.GroupList.Select(x => RecognitionHelper.ToPersonGroup(x)).ToList(),
            Photo = person.PhotoData
        };
    }

    /// <summary>
    /// Converts each server appearance and tags it with Server.Marker, the same source tag that
    /// persons carry.
    /// </summary>
    private ObjectAppearanceResponse Convert(IReadOnlyList<Analytics.SDK.ObjectAppearance> appearances)
    {
        return new ObjectAppearanceResponse
        {
            Appearances = appearances.Select(x => RecognitionHelper.ToObjectAppearance(x, Server.Marker)).ToList()
        };
    }

    /// <summary>
    /// The trace being edited becomes the appearance ID. NewClassPropertiesID becomes the object ID
    /// to reassign it to.
    /// </summary>
    private static ModifyAppearanceRequest ToEditRecognitionRequest(EditRecognitionRequest x)
    {
        return new ModifyAppearanceRequest
        {
            AppearanceID = x.EditTraceID,
            NewObjectID = x.NewClassPropertiesID
        };
    }

    /// <summary>
    /// Markers that ConvertMarker maps to null are dropped. For example, three markers with one
    /// unconvertible one yield a two-item list, while the search requests above would keep the
    /// null.
    /// </summary>
    private static RecentEventsRequest Convert(LastFaceRecognitionRequest x)
    {
        return new RecentEventsRequest
        {
            Count = x.Count,
            Markers = x.Markers
                .Select(m => TypeConverters.ConvertMarker(m))
                .Where(m => m != null)
                .ToList()
        };
    }
}
