using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection
{
    /// <summary>
    /// Client for the face recognition routes under BaseRoute. Every public operation comes in two
    /// overloads: an obsolete one that takes an explicit RequestParameters per call, and one that
    /// uses the RequestParameters given to the constructor. A change to a route or query string
    /// must be made in both overloads or they will call different endpoints.
    /// </summary>
    public class FaceRecognitionApi : ApiBase
    {
        /// <summary>
        /// API for working with face recognition.
        /// </summary>
        public FaceRecognitionApi(string route, Newtonsoft.Json.JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
                : base(route, requestParameters, jsonSerializerSettings)
        {
            // The shared HTTP helper performs every request. No method checks it for null, so a
            // null here fails only on the first call.
            this.httpMethods = httpMethods;
        }

        #region Person management API

        /// <summary>
        /// Adds person to database.
        /// </summary>
        /// <param name="personToAdd">Person to add.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<PersonData> AddPersonAsync(PersonData personToAdd, RequestParameters parameters, CancellationToken cancellationToken)
        {
            // The route is BaseRoute plus a fixed suffix with no separator check, so BaseRoute
            // must not end with a slash. For example, "api/face" gives "api/face/addperson".
            var route = BaseRoute + "/addperson";
            // The WithThrow variant is used here, unlike most plain-JsonPostAsync calls in this
            // class. Callers should expect a failed add to surface as an exception rather than as
            // a null or false result.
            return httpMethods.JsonPostWithThrowAsync<PersonData, PersonData>(personToAdd, route, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Modifies existing person in database.
        /// </summary>
        /// <param name="personData">Person modification data.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="updatePhoto">Should replace photo with new one from <see cref="PersonData.Photo" /> and <see cref="PersonData.PhotoData" />
        /// or delete old photo.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<PersonData> EditPersonAsync(PersonData personData, RequestParameters parameters, CancellationToken cancellationToken, bool updatePhoto = false)
        {
            var route = BaseRoute + "/editperson";
            // The query string is added only when updatePhoto is true. With false the server sees
            // no parameter at all, so its own default applies rather than an explicit "false".
            // When true, the interpolation renders the bool as "True", for example
            // "/editperson?updatePhoto=True".
            var routeWithParameters = updatePhoto ? $"?updatePhoto={updatePhoto}" : string.Empty;
            // This obsolete overload uses the throwing POST. The newer EditPersonAsync below uses
            // plain JsonPostAsync and has no updatePhoto option, so the two overloads do not
            // behave the same on failure or on photo handling.
            return httpMethods.JsonPostWithThrowAsync<PersonData, PersonData>(personData, route + routeWithParameters, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Find person.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public async Task<IReadOnlyList<ObjectAppearance>> FindPersonAsync(FindPersonRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/findperson";
            // The result is deserialized as List and returned as IReadOnlyList. Unlike
            // GetRecentEventsAsync, there is no ConfigureAwait(false), so the continuation resumes
            // on the caller's context.
            return await httpMethods.JsonPostAsync<FindPersonRequest, List<ObjectAppearance>>(request, route, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Modifies recognition result.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<bool> EditRecognitionAsync(ModifyAppearanceRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/editfacetrace";
            // This is the non-generic POST overload. It returns only a success flag and reads no
            // response body.
            return httpMethods.JsonPostAsync(request, route, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Modifies face attributes.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<bool> EditFaceAttributesAsync(ModifyAttributesRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/editfaceattributes";
            return httpMethods.JsonPostAsync(request, route, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Returns last cameras events.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public async Task<IReadOnlyList<ObjectAppearance>> GetRecentEventsAsync(RecentEventsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/lastevents";
            // ConfigureAwait(false) lets the awaited continuation run without the caller's
            // synchronization context.
            return await httpMethods.JsonPostAsync<RecentEventsRequest, List<ObjectAppearance>>(request, route, parameters, JsonSerializerSettings, cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes person from database.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<bool> DeletePersonAsync(ModifyObjectRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/deleteperson";
            return httpMethods.JsonPostAsync(request, route, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Restore last removed person.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<bool> RestorePersonAsync(ModifyObjectRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/restoreperson";
            return httpMethods.JsonPostAsync(request, route, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Gets face events by page.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<GetFaceTracesResponse> GetEventsAsync(ObjectByPageAppearanceRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/events";
            return httpMethods.JsonPostAsync<ObjectByPageAppearanceRequest, GetFaceTracesResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Finds face events.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<FindFaceTracesResponse> FindEventsAsync(FindFacesRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/events/find";
            return httpMethods.JsonPostAsync<FindFacesRequest, FindFaceTracesResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Find similar person.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<IReadOnlyList<ObjectAppearance>> SearchPersonAsync(ObjectSearchRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/findsimilarperson";
            // The response is deserialized straight into IReadOnlyList. This works because the
            // JSON library maps that interface to a list.
            return httpMethods.JsonPostWithThrowAsync<ObjectSearchRequest, IReadOnlyList<ObjectAppearance>>(request, route, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Get person.
        /// </summary>
        /// <param name="personID">Person ID.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<PersonData> GetPersonAsync(string personID, RequestParameters parameters, CancellationToken cancellationToken)
        {
            // personID is concatenated unescaped. An ID containing '/', '?' or '#' changes the
            // requested path or query.
            var route = BaseRoute + "/person/" + personID;
            return httpMethods.JsonGetAsync<PersonData>(route, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Gets persons by id collection.
        /// </summary>
        /// <param name="personsIDs">Person id collection.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<IReadOnlyList<PersonData>> GetPersonsAsync(IReadOnlyList<string> personsIDs, RequestParameters parameters, CancellationToken cancellationToken)
        {
            // The trailing slash distinguishes this POST route from the GET route "/persons" used
            // by GetAllPersonCoreAsync. Removing it would send the ID list to the path used for
            // listing all persons.
            var route = BaseRoute + "/persons/";
            // The ID list itself is the JSON body. An empty list is sent as "[]" with no
            // client-side check.
            return httpMethods.JsonPostAsync<IReadOnlyList<string>, IReadOnlyList<PersonData>>(personsIDs, route, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Gets list of all groups.
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public async Task<IReadOnlyList<PersonGroup>> GetAllGroupsAsync(RequestParameters parameters, CancellationToken cancellationToken)
        {
            // The same "/groups" route serves both reads (GET here) and a full replacement (POST
            // in SetAllGroupsAsync).
            var route = BaseRoute + "/groups";
            return await httpMethods.JsonGetAsync<List<PersonGroup>>(route, parameters, JsonSerializerSettings, cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Adds all groups to database.
        /// </summary>
        /// <param name="groupList">Groups to add.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<bool> SetAllGroupsAsync(IReadOnlyList<PersonGroup> groupList, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/groups";
            // The whole list is posted to "/groups". The summary says "adds", but the method name
            // implies the list replaces the set of groups; the shown code cannot settle which.
            return httpMethods.JsonPostAsync(groupList, route, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Gets all persons.
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<IReadOnlyList<PersonData>> GetAllPersonsAsync(RequestParameters parameters, CancellationToken cancellationToken)
        {
            // An empty suffix requests "/persons" with no query, leaving photo inclusion to the
            // server default.
            return GetAllPersonCoreAsync(parameters, string.Empty, cancellationToken);
        }

        /// <summary>
        /// Gets all persons.
        /// </summary>
        /// <param name="request">Get all persons request.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<IReadOnlyList<PersonData>> GetAllPersonsAsync(GetAllPersonsRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var parametersRoute = string.Empty;

            // A null request is allowed and behaves like the overload without a request, adding no
            // query string.
            if (request != null)
            {
                parametersRoute += "?";
                // The bool renders as "True" or "False", for example "/persons?need_photo=False".
                // Unlike with_photo below, need_photo is sent even when false.
                parametersRoute += $"need_photo={request.NeedPhoto}";
            }

            return GetAllPersonCoreAsync(parameters, parametersRoute, cancellationToken);
        }

        /// <summary>
        /// Gets license information.
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<FaceRecognitionLicenseInfo> GetLicenseInfoAsync(RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/license";
            return httpMethods.JsonGetAsync<FaceRecognitionLicenseInfo>(route, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Gets list of all persons.
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        /// <param name="requestParameters">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        private async Task<IReadOnlyList<PersonData>> GetAllPersonCoreAsync(RequestParameters parameters, string requestParameters, CancellationToken cancellationToken)
        {
            // requestParameters must be empty or begin with "?", because it is appended directly
            // after "/persons".
            var route = $"{BaseRoute}/persons{requestParameters}";

            return await httpMethods.JsonGetAsync<List<PersonData>>(route, parameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds unique person report.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<UniquePersonReportResponse> BuildUniquePersonReportAsync(UniquePersonReportRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            // This starts the report. UniquePersonReportCheckAsync polls for completion, and its
            // route takes no task ID, so it reports on a single report task known to the server.
            var route = BaseRoute + "/report/unique";
            return httpMethods.JsonPostWithThrowAsync<UniquePersonReportRequest, UniquePersonReportResponse>(request, route, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Find if unique person report task is completed.
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public async Task<bool> UniquePersonReportCheckAsync(RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/report/unique/check";
            // The server must reply with a bare JSON boolean, because the body is deserialized as
            // bool.
            return await httpMethods.JsonGetAsync<bool>(route, parameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }


        /// <summary>
        /// Get person.
        /// </summary>
        /// <param name="request">Get person request.</param>
        /// <param name="parameters">Parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        [Obsolete("Для обработки запроса нужно перейти на регулируемый параметрами запроса таймауут.")]
        public Task<PersonData> GetPersonAsync(GetPersonRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var parametersRoute = string.Empty;
            // request is dereferenced without a null check, so a null request throws
            // NullReferenceException before any HTTP call. with_photo is sent only when true;
            // false is left to the server default.
            if (request.WithPhoto)
            {
                parametersRoute += "?";
                parametersRoute += $"with_photo={request.WithPhoto}";
            }

            // PersonId is interpolated unescaped, as in the string overload.
            var route = $"{BaseRoute}/person/{request.PersonId}{parametersRoute}";
            return httpMethods.JsonGetAsync<PersonData>(route, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Adds person to database.
        /// </summary>
        /// <param name="personToAdd">Person to add.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<PersonData> AddPersonAsync(PersonData personToAdd, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/addperson";
            // The instance RequestParameters from the constructor is used in place of a per-call
            // argument. This applies to every non-obsolete overload below.
            return httpMethods.JsonPostWithThrowAsync<PersonData, PersonData>(personToAdd, route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Find person.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public async Task<IReadOnlyList<ObjectAppearance>> FindPersonAsync(FindPersonRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/findperson";
            return await httpMethods.JsonPostAsync<FindPersonRequest, List<ObjectAppearance>>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Gets face events by page.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<GetFaceTracesResponse> GetEventsAsync(ObjectByPageAppearanceRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/events";
            return httpMethods.JsonPostAsync<ObjectByPageAppearanceRequest, GetFaceTracesResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Finds face events.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<FindFaceTracesResponse> FindEventsAsync(FindFacesRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/events/find";
            return httpMethods.JsonPostAsync<FindFacesRequest, FindFaceTracesResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Find similar person.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<IReadOnlyList<ObjectAppearance>> SearchPersonAsync(ObjectSearchRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/findsimilarperson";
            return httpMethods.JsonPostWithThrowAsync<ObjectSearchRequest, IReadOnlyList<ObjectAppearance>>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Get person.
        /// </summary>
        /// <param name="personID">Person ID.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<PersonData> GetPersonAsync(string personID, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/person/" + personID;
            return httpMethods.JsonGetAsync<PersonData>(route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Get person.
        /// </summary>
        /// <param name="request">Get person request.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<PersonData> GetPersonAsync(GetPersonRequest request, CancellationToken cancellationToken)
        {
            var parametersRoute = string.Empty;
            // This mirrors the obsolete overload: a null request throws, and the query is added
            // only when WithPhoto is true.
            if (request.WithPhoto)
            {
                parametersRoute += "?";
                parametersRoute += $"with_photo={request.WithPhoto}";
            }

            var route = $"{BaseRoute}/person/{request.PersonId}{parametersRoute}";
            return httpMethods.JsonGetAsync<PersonData>(route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Gets persons by id collection.
        /// </summary>
        /// <param name="personsIDs">Person id collection.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<IReadOnlyList<PersonData>> GetPersonsAsync(IReadOnlyList<string> personsIDs, CancellationToken cancellationToken)
        {
            // The trailing slash keeps this POST route distinct from the GET "/persons" route.
            var route = BaseRoute + "/persons/";
            return httpMethods.JsonPostAsync<IReadOnlyList<string>, IReadOnlyList<PersonData>>(personsIDs, route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Gets list of all groups.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public async Task<IReadOnlyList<PersonGroup>> GetAllGroupsAsync(CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/groups";
            return await httpMethods.JsonGetAsync<List<PersonGroup>>(route, RequestParameters, JsonSerializerSettings, cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Adds all groups to database.
        /// </summary>
        /// <param name="groupList">Groups to add.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<bool> SetAllGroupsAsync(IReadOnlyList<PersonGroup> groupList, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/groups";
            return httpMethods.JsonPostAsync(groupList, route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Gets all persons.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<IReadOnlyList<PersonData>> GetAllPersonsAsync(CancellationToken cancellationToken)
        {
            return GetAllPersonCoreAsync(RequestParameters, string.Empty, cancellationToken);
        }

        /// <summary>
        /// Gets all persons.
        /// </summary>
        /// <param name="request">Get all persons request.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<IReadOnlyList<PersonData>> GetAllPersonsAsync(GetAllPersonsRequest request, CancellationToken cancellationToken)
        {
            var parametersRoute = string.Empty;

            // A null request sends no query, the same as the overload that takes only a token.
            if (request != null)
            {
                parametersRoute += "?";
                parametersRoute += $"need_photo={request.NeedPhoto}";
            }

            return GetAllPersonCoreAsync(RequestParameters, parametersRoute, cancellationToken);
        }

        /// <summary>
        /// Gets license information.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<FaceRecognitionLicenseInfo> GetLicenseInfoAsync(CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/license";
            return httpMethods.JsonGetAsync<FaceRecognitionLicenseInfo>(route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Gets list of all persons.
        /// </summary>
        /// <param name="requestParameters">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        private async Task<IReadOnlyList<PersonData>> GetAllPersonCoreAsync(string requestParameters, CancellationToken cancellationToken)
        {
            // requestParameters must be empty or start with "?".
            var route = $"{BaseRoute}/persons{requestParameters}";

            return await httpMethods.JsonGetAsync<List<PersonData>>(route, RequestParameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Modifies existing person in database.
        /// </summary>
        /// <param name="personData">Person modification data.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<PersonData> EditPersonAsync(PersonData personData, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/editperson";
            // Unlike the obsolete overload, this uses the non-throwing POST and never sends
            // updatePhoto.
            return httpMethods.JsonPostAsync<PersonData, PersonData>(personData, route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Modifies recognition result.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<bool> EditRecognitionAsync(ModifyAppearanceRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/editfacetrace";
            return httpMethods.JsonPostAsync(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Modifies face attributes.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<bool> EditFaceAttributesAsync(ModifyAttributesRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/editfaceattributes";
            return httpMethods.JsonPostAsync(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Returns last cameras events.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public async Task<IReadOnlyList<ObjectAppearance>> GetRecentEventsAsync(RecentEventsRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/lastevents";
            return await httpMethods.JsonPostAsync<RecentEventsRequest, List<ObjectAppearance>>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes person from database.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<bool> DeletePersonAsync(ModifyObjectRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/deleteperson";
            return httpMethods.JsonPostAsync(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Restore last removed person.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<bool> RestorePersonAsync(ModifyObjectRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/restoreperson";
            return httpMethods.JsonPostAsync(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Builds unique person report.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public Task<UniquePersonReportResponse> BuildUniquePersonReportAsync(UniquePersonReportRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/report/unique";
            // Report building throws on failure in both overloads.
            return httpMethods.JsonPostWithThrowAsync<UniquePersonReportRequest, UniquePersonReportResponse>(request, route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Find if unique person report task is completed.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public async Task<bool> UniquePersonReportCheckAsync(CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/report/unique/check";
            // The response must be a bare JSON boolean.
            return await httpMethods.JsonGetAsync<bool>(route, RequestParameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }

        #endregion Person management API



        /// <summary>
        /// The field is hidden from the debugger's variable views so that inspecting the API object
        /// does not expand the HTTP helper.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly HttpMethods httpMethods;
    }
}
