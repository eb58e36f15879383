/*
 * Wraps the license-plate-recognition endpoints: events (traces), cars, owners, organizations, car
 * models, groups and colors. Each method builds a route from BaseRoute plus a fixed suffix, or a
 * car id, and hands it with the request, serializer settings and cancellation token to the shared
 * HttpMethods instance, returning that call's task. The methods come in two sets: the obsolete
 * overloads take a RequestParameters argument on every call, and the newer overloads use the
 * RequestParameters property, which the constructor passes to ApiBase. GetAllCarsAsync is the only
 * method that builds a query string. Organizations exist only in the newer set and use one route
 * with different HTTP verbs, while the other entities use POST to "/add", "/modify" and "/delete"
 * suffixes. The class holds no state beyond what the constructor sets.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;
using System;
using System.Linq;
using System.Web;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection
{
    /// <summary>
    /// Needs no call order: once constructed, any method can be called on its own, and none of them
    /// reads or writes state other than the fields set in the constructor.
    /// </summary>
    public class LicensePlateRecognitionApi : ApiBase
    {
        /// <summary>
        /// Transport used by every method in this class. The constructor does not check it for
        /// null, so a null here surfaces only as a NullReferenceException on the first API call,
        /// not at construction.
        /// </summary>
        private readonly HttpMethods m_HttpMethods;

        /// <summary>
        /// Route, default request parameters and serializer settings go to ApiBase, which exposes
        /// them to the methods as BaseRoute, RequestParameters and JsonSerializerSettings. Only
        /// httpMethods is kept here.
        /// </summary>
        public LicensePlateRecognitionApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
            : base(route, requestParameters, jsonSerializerSettings)
        {
            m_HttpMethods = httpMethods;
        }

        #region obsolete

        /// <summary>
        /// In the obsolete overloads, the caller's parameters argument is sent in place of the
        /// RequestParameters property. Apart from that, each one uses the same route and
        /// HttpMethods call as the newer overload of the same name.
        /// </summary>
        [Obsolete]
        public Task<FindTracesResponse> FindTracesAsync(FindTracesRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/events/find";
            return m_HttpMethods.JsonPostAsync<FindTracesRequest, FindTracesResponse>(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Reading traces is still done with POST: the GetTracesRequest travels as the request body
        /// to "/events", not as a query string.
        /// </summary>
        [Obsolete]
        public Task<GetTracesResponse> GetTracesAsync(GetTracesRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/events";
            return m_HttpMethods.JsonPostAsync<GetTracesRequest, GetTracesResponse>(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// The edited trace is posted to "/events/modify", and the response is typed as a
        /// LicensePlateAppearance rather than as a trace type.
        /// </summary>
        [Obsolete]
        public Task<LicensePlateAppearance> ModifyCarTraceAsync(ModifyCarTraceRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/events/modify";
            return m_HttpMethods.JsonPostAsync<ModifyCarTraceRequest, LicensePlateAppearance>(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Builds an optional query from two independent parts. Example: fields
        /// {"Model","Speed","Color"} with Offset 10 and Limit null gives
        /// "/cars?fields=model,color&amp;offset=10&amp;limit=0". "Speed" has no mapping and is
        /// dropped, and the null Limit becomes 0.
        /// </summary>
        [Obsolete]
        public async Task<IReadOnlyList<GetCarProperties>> GetAllCarsAsync(string[] fields, PageRequestParameters requestParameters, RequestParameters parameters, CancellationToken cancellationToken)
        {
            // The query starts empty, so with null fields and null paging the request goes to
            // plain "/cars" with no "?".
            var query = string.Empty;
            if (fields != null)
            {
                // Field names are matched exactly and case-sensitively: only "Model", "Owner",
                // "Organization", "Color" and "Groups" map to their lower-case query names.
                // Anything else, including an already lower-cased "model", maps to null and is
                // filtered out. Duplicates pass through unchanged.
                fields = fields
                    .Select(field => field switch
                    {
                        "Model" => "model",
                        "Owner" => "owner",
                        "Organization" => "organization",
                        "Color" => "color",
                        "Groups" => "groups",
                        _ => null
                    })
                    .Where(x => x is not null)
                    .ToArray();

                // If nothing survived the mapping, for example an empty array or only unknown
                // names, no "fields" key is sent at all rather than an empty one.
                if (fields.Length != 0)
                    query = "?fields=" + string.Join(",", fields);
            }
            if (requestParameters != null)
            {
                // An empty collection from ParseQueryString is used so that its ToString joins the
                // pairs as "key=value&key=value" with URL encoding. The keys come from
                // nameof(...).ToLower(), giving "offset" and "limit".
                var queryParams = HttpUtility.ParseQueryString(string.Empty);
                // When paging is given, both keys are always sent: a null Offset or Limit is
                // written as "0" instead of being left out.
                queryParams[nameof(PageRequestParameters.Offset).ToLower()] = Convert.ToString(requestParameters.Offset ?? 0);
                queryParams[nameof(PageRequestParameters.Limit).ToLower()] = Convert.ToString(requestParameters.Limit ?? 0);
                // Chooses the separator: "&" if the fields part already opened the query with "?",
                // otherwise the paging part opens it.
                if (!string.IsNullOrEmpty(query)) query += "&"; else query = "?";
                query += queryParams.ToString();
            }
            var route = BaseRoute + "/cars" + query;
            // The method is async and awaits because a Task<List<T>> cannot be returned directly
            // as a Task<IReadOnlyList<T>> (Task is not covariant). Once awaited, the List itself
            // is returned through the read-only interface. The other GetAll methods use the same
            // pattern.
            return await m_HttpMethods.JsonGetAsync<List<GetCarProperties>>(route, parameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the same "/cars" route as GetAllCarsAsync, but with POST and the filter as the
        /// body. Here HttpMethods can produce the IReadOnlyList type directly, so no await is
        /// needed.
        /// </summary>
        [Obsolete]
        public Task<IReadOnlyList<GetCarProperties>> FindCarsAsync(FindCarsFilterRequest findCarsFilterRequest, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/cars";
            return m_HttpMethods.JsonPostAsync<FindCarsFilterRequest, IReadOnlyList<GetCarProperties>>(
                findCarsFilterRequest,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// carID is appended as given, without URL encoding or a check. A null id is concatenated
        /// as an empty string, which yields BaseRoute + "/cars/".
        /// </summary>
        [Obsolete]
        public Task<GetCarProperties> GetCarAsync(string carID, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/cars/" + carID;
            return m_HttpMethods.JsonGetAsync<GetCarProperties>(route, parameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Looks up a single car by its number through a POST to "/cars/find"; the number travels
        /// inside the request body.
        /// </summary>
        [Obsolete]
        public Task<GetCarProperties> FindCarByNumberAsync(FindCarByNumberRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/cars/find";
            return m_HttpMethods.JsonPostAsync<FindCarByNumberRequest, GetCarProperties>(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        [Obsolete]
        public Task<GetCarProperties> AddCarAsync(CarAddInfo request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/cars/add";
            return m_HttpMethods.JsonPostAsync<CarAddInfo, GetCarProperties>(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Batch variant of AddCarAsync: the whole list is sent in one POST to
        /// "/cars/multiple/add", and the response is typed as a list of created cars.
        /// </summary>
        [Obsolete]
        public Task<IReadOnlyList<GetCarProperties>> AddCarsAsync(IReadOnlyList<CarAddInfo> request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/cars/multiple/add";
            return m_HttpMethods.JsonPostAsync<IReadOnlyList<CarAddInfo>, IReadOnlyList<GetCarProperties>>(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        [Obsolete]
        public Task<GetCarProperties> EditCarAsync(CarEditInfo request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/cars/modify";
            return m_HttpMethods.JsonPostAsync<CarEditInfo, GetCarProperties>(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Calls the JsonPostAsync overload that has no response type argument and returns its
        /// Task&lt;bool&gt; unchanged. How that bool is derived from the response is decided inside
        /// HttpMethods. Every delete in this class is called this way.
        /// </summary>
        [Obsolete]
        public Task<bool> DeleteCarAsync(DeleteRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/cars/delete";
            return m_HttpMethods.JsonPostAsync(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Same await-and-upcast pattern as GetAllCarsAsync, but with no query string: the full
        /// owner list is requested from "/owners".
        /// </summary>
        [Obsolete]
        public async Task<IReadOnlyList<CarOwner>> GetAllCarOwnersAsync(RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/owners";
            return await m_HttpMethods.JsonGetAsync<List<CarOwner>>(route, parameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }

        [Obsolete]
        public Task<CarOwner> AddCarOwnerAsync(AddCarOwner request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/owners/add";
            return m_HttpMethods.JsonPostAsync<AddCarOwner, CarOwner>(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        [Obsolete]
        public Task<CarOwner> EditCarOwnerAsync(ModifyCarOwner request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/owners/modify";
            return m_HttpMethods.JsonPostAsync<ModifyCarOwner, CarOwner>(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        [Obsolete]
        public Task<bool> DeleteCarOwnerAsync(DeleteRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/owners/delete";
            return m_HttpMethods.JsonPostAsync(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Car models follow the same list/add/modify/delete route layout as owners, groups and
        /// colors.
        /// </summary>
        [Obsolete]
        public async Task<IReadOnlyList<CarBrandModel>> GetAllCarModelsAsync(RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/models";
            return await m_HttpMethods.JsonGetAsync<List<CarBrandModel>>(route, parameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }

        [Obsolete]
        public Task<CarBrandModel> AddCarModelAsync(AddCarModel request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/models/add";
            return m_HttpMethods.JsonPostAsync<AddCarModel, CarBrandModel>(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        [Obsolete]
        public Task<CarBrandModel> EditCarModelAsync(ModifyCarBrandModel request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/models/modify";
            return m_HttpMethods.JsonPostAsync<ModifyCarBrandModel, CarBrandModel>(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        [Obsolete]
        public Task<bool> DeleteModelAsync(DeleteRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/models/delete";
            return m_HttpMethods.JsonPostAsync(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Groups follow the same route layout, under "/groups".
        /// </summary>
        [Obsolete]
        public async Task<IReadOnlyList<CarGroup>> GetAllCarGroupsAsync(RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/groups";
            return await m_HttpMethods.JsonGetAsync<List<CarGroup>>(route, parameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }

        [Obsolete]
        public Task<CarGroup> AddCarGroupAsync(AddCarGroup request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/groups/add";
            return m_HttpMethods.JsonPostAsync<AddCarGroup, CarGroup>(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        [Obsolete]
        public Task<CarGroup> EditCarGroupAsync(ModifyCarGroup request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/groups/modify";
            return m_HttpMethods.JsonPostAsync<ModifyCarGroup, CarGroup>(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        [Obsolete]
        public Task<bool> DeleteCarGroupAsync(DeleteRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/groups/delete";
            return m_HttpMethods.JsonPostAsync(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Colors follow the same route layout, under "/colors". The obsolete set has no
        /// organization methods.
        /// </summary>
        [Obsolete]
        public async Task<IReadOnlyList<CarColor>> GetAllCarColorsAsync(RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/colors";
            return await m_HttpMethods.JsonGetAsync<List<CarColor>>(route, parameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }

        [Obsolete]
        public Task<CarColor> AddCarColorAsync(AddCarColor request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/colors/add";
            return m_HttpMethods.JsonPostAsync<AddCarColor, CarColor>(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        [Obsolete]
        public Task<CarColor> EditCarColorAsync(ModifyCarColor request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/colors/modify";
            return m_HttpMethods.JsonPostAsync<ModifyCarColor, CarColor>(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        [Obsolete]
        public Task<bool> DeleteCarColorAsync(DeleteRequest request, RequestParameters parameters, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/colors/delete";
            return m_HttpMethods.JsonPostAsync(
                request,
                route,
                parameters,
                JsonSerializerSettings,
                cancellationToken);
        }
        #endregion

        #region New methods with optional parameters

        /// <summary>
        /// From here on, each method passes the RequestParameters property (the value given to the
        /// constructor) instead of taking parameters per call. Callers therefore cannot vary them
        /// per request.
        /// </summary>
        public Task<FindTracesResponse> FindTracesAsync(FindTracesRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/events/find";
            return m_HttpMethods.JsonPostAsync<FindTracesRequest, FindTracesResponse>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// As in the obsolete overload, the request body is POSTed to "/events" even though this
        /// reads traces.
        /// </summary>
        public Task<GetTracesResponse> GetTracesAsync(GetTracesRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/events";
            return m_HttpMethods.JsonPostAsync<GetTracesRequest, GetTracesResponse>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        public Task<LicensePlateAppearance> ModifyCarTraceAsync(ModifyCarTraceRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/events/modify";
            return m_HttpMethods.JsonPostAsync<ModifyCarTraceRequest, LicensePlateAppearance>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// The query building repeats the obsolete overload exactly, including the case-sensitive
        /// field mapping and the 0 default for missing Offset or Limit. A change to one should be
        /// made to both so the two overloads keep sending the same URLs.
        /// </summary>
        public async Task<IReadOnlyList<GetCarProperties>> GetAllCarsAsync(string[] fields, PageRequestParameters requestParameters, CancellationToken cancellationToken)
        {
            var query = string.Empty;
            if (fields != null)
            {
                fields = fields
                    .Select(field => field switch
                    {
                        "Model" => "model",
                        "Owner" => "owner",
                        "Organization" => "organization",
                        "Color" => "color",
                        "Groups" => "groups",
                        _ => null
                    })
                    .Where(x => x is not null)
                    .ToArray();

                if (fields.Length != 0)
                    query = "?fields=" + string.Join(",", fields);
            }
            // Paging is added only when requestParameters is non-null. With fields {"Owner"} and
            // Offset 0, Limit 50, the route becomes "/cars?fields=owner&offset=0&limit=50".
            if (requestParameters != null)
            {
                var queryParams = HttpUtility.ParseQueryString(string.Empty);
                queryParams[nameof(PageRequestParameters.Offset).ToLower()] = Convert.ToString(requestParameters.Offset ?? 0);
                queryParams[nameof(PageRequestParameters.Limit).ToLower()] = Convert.ToString(requestParameters.Limit ?? 0);
                if (!string.IsNullOrEmpty(query)) query += "&"; else query = "?";
                query += queryParams.ToString();
            }
            var route = BaseRoute + "/cars" + query;
            // Only the route carries the query. The RequestParameters property is passed
            // separately to JsonGetAsync, the same as in every other call.
            return await m_HttpMethods.JsonGetAsync<List<GetCarProperties>>(route, RequestParameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The filter goes as a POST body to "/cars", the same path that GetAllCarsAsync reads with
        /// GET.
        /// </summary>
        public Task<IReadOnlyList<GetCarProperties>> FindCarsAsync(FindCarsFilterRequest findCarsFilterRequest, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/cars";
            return m_HttpMethods.JsonPostAsync<FindCarsFilterRequest, IReadOnlyList<GetCarProperties>>(
                findCarsFilterRequest,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// The id is concatenated raw, as in the obsolete overload. A null carID gives a route
        /// ending in "/cars/".
        /// </summary>
        public Task<GetCarProperties> GetCarAsync(string carID, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/cars/" + carID;
            return m_HttpMethods.JsonGetAsync<GetCarProperties>(route, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        public Task<GetCarProperties> FindCarByNumberAsync(FindCarByNumberRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/cars/find";
            return m_HttpMethods.JsonPostAsync<FindCarByNumberRequest, GetCarProperties>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Posts a single new car to "/cars/add"; the response is typed as the car's properties.
        /// </summary>
        public Task<GetCarProperties> AddCarAsync(CarAddInfo request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/cars/add";
            return m_HttpMethods.JsonPostAsync<CarAddInfo, GetCarProperties>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// The whole list goes in one request. Splitting large batches, if needed, is left to the
        /// caller.
        /// </summary>
        public Task<IReadOnlyList<GetCarProperties>> AddCarsAsync(IReadOnlyList<CarAddInfo> request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/cars/multiple/add";
            return m_HttpMethods.JsonPostAsync<IReadOnlyList<CarAddInfo>, IReadOnlyList<GetCarProperties>>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        public Task<GetCarProperties> EditCarAsync(CarEditInfo request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/cars/modify";
            return m_HttpMethods.JsonPostAsync<CarEditInfo, GetCarProperties>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Returns the Task&lt;bool&gt; from the untyped JsonPostAsync overload directly; its
        /// meaning is set inside HttpMethods.
        /// </summary>
        public Task<bool> DeleteCarAsync(DeleteRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/cars/delete";
            return m_HttpMethods.JsonPostAsync(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Returns the whole owner list using the await-and-upcast pattern explained at
        /// GetAllCarsAsync.
        /// </summary>
        public async Task<IReadOnlyList<CarOwner>> GetAllCarOwnersAsync(CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/owners";
            return await m_HttpMethods.JsonGetAsync<List<CarOwner>>(route, RequestParameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }

        public Task<CarOwner> AddCarOwnerAsync(AddCarOwner request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/owners/add";
            return m_HttpMethods.JsonPostAsync<AddCarOwner, CarOwner>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        public Task<CarOwner> EditCarOwnerAsync(ModifyCarOwner request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/owners/modify";
            return m_HttpMethods.JsonPostAsync<ModifyCarOwner, CarOwner>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        public Task<bool> DeleteCarOwnerAsync(DeleteRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/owners/delete";
            return m_HttpMethods.JsonPostAsync(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Organizations use a single "/organizations" route for all four operations, told apart
        /// only by HTTP verb: GET here, then POST, PATCH and DELETE below. The other entities
        /// instead use path suffixes with POST.
        /// </summary>
        public async Task<IReadOnlyList<CarOrganization>> GetAllCarOrganizationsAsync(CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/organizations";
            return await m_HttpMethods.JsonGetAsync<List<CarOrganization>>(route, RequestParameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Adding is a POST to the bare "/organizations" route, not to an "/add" suffix.
        /// </summary>
        public Task<CarOrganization> AddCarOrganizationAsync(AddCarOrganization request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/organizations";
            return m_HttpMethods.JsonPostAsync<AddCarOrganization, CarOrganization>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Editing uses JsonPatchAsync on the same route, with the ModifyCarOrganization object as
        /// the body.
        /// </summary>
        public Task<CarOrganization> EditCarOrganizationAsync(ModifyCarOrganization request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/organizations";
            return m_HttpMethods.JsonPatchAsync<ModifyCarOrganization, CarOrganization>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Deleting uses JsonDeleteAsync and still passes the DeleteRequest, so identifying the
        /// organization relies on that body, not on the URL.
        /// </summary>
        public Task<bool> DeleteCarOrganizationAsync(DeleteRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/organizations";
            return m_HttpMethods.JsonDeleteAsync(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Car models are back to the suffix style: the list comes from GET on "/models", and
        /// changes go to "/models/add", "/models/modify" and "/models/delete".
        /// </summary>
        public async Task<IReadOnlyList<CarBrandModel>> GetAllCarModelsAsync(CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/models";
            return await m_HttpMethods.JsonGetAsync<List<CarBrandModel>>(route, RequestParameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }

        public Task<CarBrandModel> AddCarModelAsync(AddCarModel request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/models/add";
            return m_HttpMethods.JsonPostAsync<AddCarModel, CarBrandModel>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        public Task<CarBrandModel> EditCarModelAsync(ModifyCarBrandModel request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/models/modify";
            return m_HttpMethods.JsonPostAsync<ModifyCarBrandModel, CarBrandModel>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Deletes a car model. The method name leaves out "Car", unlike its siblings, so callers
        /// must use DeleteModelAsync.
        /// </summary>
        public Task<bool> DeleteModelAsync(DeleteRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/models/delete";
            return m_HttpMethods.JsonPostAsync(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Returns all car groups from "/groups", awaited and exposed as a read-only list.
        /// </summary>
        public async Task<IReadOnlyList<CarGroup>> GetAllCarGroupsAsync(CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/groups";
            return await m_HttpMethods.JsonGetAsync<List<CarGroup>>(route, RequestParameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }

        public Task<CarGroup> AddCarGroupAsync(AddCarGroup request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/groups/add";
            return m_HttpMethods.JsonPostAsync<AddCarGroup, CarGroup>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        public Task<CarGroup> EditCarGroupAsync(ModifyCarGroup request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/groups/modify";
            return m_HttpMethods.JsonPostAsync<ModifyCarGroup, CarGroup>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        public Task<bool> DeleteCarGroupAsync(DeleteRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/groups/delete";
            return m_HttpMethods.JsonPostAsync(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Returns all car colors from "/colors", awaited and exposed as a read-only list.
        /// </summary>
        public async Task<IReadOnlyList<CarColor>> GetAllCarColorsAsync(CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/colors";
            return await m_HttpMethods.JsonGetAsync<List<CarColor>>(route, RequestParameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }

        public Task<CarColor> AddCarColorAsync(AddCarColor request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/colors/add";
            return m_HttpMethods.JsonPostAsync<AddCarColor, CarColor>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        public Task<CarColor> EditCarColorAsync(ModifyCarColor request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/colors/modify";
            return m_HttpMethods.JsonPostAsync<ModifyCarColor, CarColor>(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        /// <summary>
        /// Last of the suffix-style deletes: POST to "/colors/delete", returning HttpMethods' bool
        /// as is.
        /// </summary>
        public Task<bool> DeleteCarColorAsync(DeleteRequest request, CancellationToken cancellationToken)
        {
            var route = BaseRoute + "/colors/delete";
            return m_HttpMethods.JsonPostAsync(
                request,
                route,
                RequestParameters,
                JsonSerializerSettings,
                cancellationToken);
        }

        #endregion
    }
}
