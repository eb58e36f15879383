using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection
{
    /// <summary>
    /// Client for image routes. BaseRoute is used both alone and as a prefix for an image ID.
    /// </summary>
    public class ImagesApi : ApiBase
    {
        /// <summary>
        /// API for working with images.
        /// </summary>
        public ImagesApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
                : base(route, requestParameters, jsonSerializerSettings)
        {
            // The HTTP helper is shared, not owned by this class.
            this.httpMethods = httpMethods;
        }

        /// <summary>
        /// Get info about handle image.
        /// </summary>
        /// <param name="imageId">Image id.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public async Task<EventData> GetAsync(string imageId, CancellationToken cancellationToken)
        {
            // The image ID is appended to BaseRoute with no separator or escaping, so BaseRoute
            // must already end with '/'. For example, "images/" plus "42" gives "images/42".
            return await httpMethods.JsonGetAsync<EventData>(BaseRoute + imageId, RequestParameters, JsonSerializerSettings, cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Get info about handle face <see cref="EventData"/> and image as base64 string.
        /// </summary>
        /// <param name="request">Request parameters.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Request.</returns>
        public async Task<GetImagesResponse> GetAsync(GetImagesRequest request, CancellationToken cancellationToken)
        {
            // The request is posted to BaseRoute itself, and failures throw.
            return await httpMethods.JsonPostWithThrowAsync<GetImagesRequest, GetImagesResponse>(request, BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken)
                .ConfigureAwait(false);
        }



        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly HttpMethods httpMethods;
    }
}
