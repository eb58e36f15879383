/*
 * Manages analytics channels over HTTP: listing, reading, creating, updating, enabling, disabling,
 * deleting and copying them, and reading a source's unique marker. Each call composes a route from
 * BaseRoute and passes it, with the JSON settings, to the shared HttpMethods helper. Most
 * operations have an obsolete overload taking RequestParameters on each call and a current one
 * that uses the parameters fixed at construction. The string-marker lookup exists only in obsolete
 * form, and ResetAnchorsVectors has both forms with neither marked obsolete. Ids and suffixes are
 * appended directly to BaseRoute. The current create, update, delete and copy calls use the
 * WithThrow helpers, while the obsolete create, update and delete do not.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK.HttpApi.ApiCollection
{
    public class ChannelsApi : ApiBase
    {
        /// <summary>
        /// Helper that performs every HTTP request; it is stored without a null check.
        /// </summary>
        private readonly HttpMethods _httpMethods;

        public ChannelsApi(string route, JsonSerializerSettings jsonSerializerSettings, RequestParameters requestParameters, HttpMethods httpMethods)
            : base(route, requestParameters, jsonSerializerSettings)
        {
            _httpMethods = httpMethods;
        }

        [System.Obsolete]
        public async Task<IReadOnlyList<ChannelInfo>> GetAnalyticsChannelsInfoAsync(RequestParameters parameters, CancellationToken cancellationToken)
        {
            // Task<List<ChannelInfo>> does not convert to Task<IReadOnlyList<ChannelInfo>>, so the
            // result is awaited inside an async method. ConfigureAwait(false) keeps the
            // continuation off the caller's synchronization context.
            return await _httpMethods.JsonGetAsync<List<ChannelInfo>>(BaseRoute, parameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }

        [System.Obsolete]
        public Task<Channel?> GetAnalyticsChannelAsync(int channelId, RequestParameters parameters, CancellationToken cancellationToken)
        {
            // The id is concatenated straight onto BaseRoute, so a base route of "channels/" with
            // id 12 gives "channels/12".
            string apiRoute = BaseRoute + channelId;
            return _httpMethods.JsonGetAsync<Channel>(apiRoute, parameters, JsonSerializerSettings, cancellationToken);
        }

        [System.Obsolete]
        public Task<Channel?> CreateAnalyticsChannelAsync(Channel channel, RequestParameters parameters, CancellationToken cancellationToken)
        {
            // Sends the channel as the JSON body and deserializes the reply into a Channel through
            // JsonPostAsync, not the throwing helper used by the current overload.
            return _httpMethods.JsonPostAsync<Channel, Channel>(channel, BaseRoute, parameters, JsonSerializerSettings, cancellationToken);
        }

        [System.Obsolete]
        public Task<bool> UpdateAnalyticsChannelAsync(int channelId, Channel channel, RequestParameters parameters, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + channelId;
            return _httpMethods.JsonPutAsync(channel, apiRoute, parameters, JsonSerializerSettings, cancellationToken);
        }

        [System.Obsolete]
        public Task<bool> DisableAnalyticsChannelAsync(int channelId, RequestParameters parameters, CancellationToken cancellationToken)
        {
            // With base "channels/" and id 12 this gives "channels/12/disable". The POST carries
            // no body and its reply is read as bool.
            string apiRoute = $"{BaseRoute}{channelId}/disable";
            return _httpMethods.JsonPostWithoutContentAsync<bool>(apiRoute, parameters, JsonSerializerSettings, cancellationToken);
        }

        [System.Obsolete]
        public Task<bool> DeleteAnalyticsChannelAsync(int channelId, RequestParameters parameters, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + channelId;
            // Deletes through HttpDeleteAsync and returns a bool, whereas the current overload
            // uses DeleteWithThrowAsync and returns a plain Task.
            return _httpMethods.HttpDeleteAsync(apiRoute, parameters, JsonSerializerSettings, cancellationToken);
        }

        [System.Obsolete]
        public Task<bool> DeleteMultipleAnalyticsChannelAsync(IReadOnlyList<int> channelIndexes, RequestParameters parameters, CancellationToken cancellationToken)
        {
            // Batch operations put the list of ids in the JSON body of a POST to a fixed suffix
            // such as "multiple/delete", rather than putting an id in the path.
            string apiRoute = BaseRoute + "multiple/delete";
            return _httpMethods.JsonPostAsync(channelIndexes, apiRoute, parameters, JsonSerializerSettings, cancellationToken);
        }

        [System.Obsolete]
        public Task<bool> EnableAnalyticsChannelAsync(int channelId, RequestParameters parameters, CancellationToken cancellationToken)
        {
            // Here the id follows the action, so base "channels/" with id 12 gives
            // "channels/enable/12", the reverse order of the disable route.
            string apiRoute = BaseRoute + "enable/" + channelId;
            return _httpMethods.JsonPostWithoutContentAsync<bool>(apiRoute, parameters, JsonSerializerSettings, cancellationToken);
        }

        [System.Obsolete]
        public Task<bool?> DisableAllAnalyticsChannelsAsync(RequestParameters parameters, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + "disableall";
            // Disables all channels with one POST without a body to BaseRoute plus "disableall".
            // Unlike the single-channel calls, the reply type is bool?.
            return _httpMethods.JsonPostWithoutContentAsync<bool?>(apiRoute, parameters, JsonSerializerSettings, cancellationToken);
        }

        [System.Obsolete]
        public Task<bool> EnableMultipleAnalyticsChannelAsync(IReadOnlyList<int> channelDataIndexes, RequestParameters parameters, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + "multiple/enable";
            return _httpMethods.JsonPostAsync(channelDataIndexes, apiRoute, parameters, JsonSerializerSettings, cancellationToken);
        }

        [System.Obsolete]
        public Task<IReadOnlyList<int>?> CopyMultipleAnalyticsChannelAsync(IReadOnlyList<int> channelDataIndexes, RequestParameters parameters, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + "multiple/copy";
            // Posts the id list and reads back a list of ints. This is the only obsolete overload
            // that goes through a WithThrow helper.
            return _httpMethods.JsonPostWithThrowAsync<IReadOnlyList<int>, IReadOnlyList<int>>(channelDataIndexes, apiRoute, parameters, JsonSerializerSettings, cancellationToken);
        }

        [System.Obsolete]
        public Task<bool> DisableMultipleAnalyticsChannelAsync(IReadOnlyList<int> channelDataIndexes, RequestParameters parameters, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + "multiple/disable";
            return _httpMethods.JsonPostAsync(channelDataIndexes, apiRoute, parameters, JsonSerializerSettings, cancellationToken);
        }
        
        [System.Obsolete]
        public Task<GetSourceUniqueMarkerResponse?> GetAnalyticsSourceUniqueMarkerAsync(int channelId, RequestParameters parameters, CancellationToken cancellationToken)
        {
            // With base "channels/" and id 12 this gives "channels/12/unique_marker".
            string apiRoute = BaseRoute + channelId + "/unique_marker";
            return _httpMethods.JsonGetAsync<GetSourceUniqueMarkerResponse>(apiRoute, parameters, JsonSerializerSettings, cancellationToken);
        }
        
        public async Task<IReadOnlyList<ChannelInfo>> GetAnalyticsChannelsInfoAsync(CancellationToken cancellationToken)
        {
            return await _httpMethods.JsonGetAsync<List<ChannelInfo>>(BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken).ConfigureAwait(false);
        }

        public Task<Channel?> GetAnalyticsChannelAsync(int channelId, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + channelId;
            return _httpMethods.JsonGetAsync<Channel>(apiRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        public Task<Channel?> CreateAnalyticsChannelAsync(Channel channel, CancellationToken cancellationToken)
        {
            // Unlike the obsolete overload, creation goes through JsonPostWithThrowAsync, so
            // failure handling is that helper's rather than JsonPostAsync's.
            return _httpMethods.JsonPostWithThrowAsync<Channel, Channel>(channel, BaseRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Returns a plain Task with no success flag, leaving any report of the outcome to
        /// JsonPutWithThrowAsync.
        /// </summary>
        public Task UpdateAnalyticsChannelAsync(int channelId, Channel channel, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + channelId;
            return _httpMethods.JsonPutWithThrowAsync(channel, apiRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        public Task<bool> DisableAnalyticsChannelAsync(int channelId, CancellationToken cancellationToken)
        {
            string apiRoute = $"{BaseRoute}{channelId}/disable";
            return _httpMethods.JsonPostWithoutContentAsync<bool>(apiRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Likewise returns a plain Task and relies on DeleteWithThrowAsync for any report of
        /// failure.
        /// </summary>
        public Task DeleteAnalyticsChannelAsync(int channelId, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + channelId;
            return _httpMethods.DeleteWithThrowAsync(apiRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        public Task<bool> DeleteMultipleAnalyticsChannelAsync(IReadOnlyList<int> channelIndexes, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + "multiple/delete";
            return _httpMethods.JsonPostAsync(channelIndexes, apiRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        public Task<bool> EnableAnalyticsChannelAsync(int channelId, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + "enable/" + channelId;
            return _httpMethods.JsonPostWithoutContentAsync<bool>(apiRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        public Task<bool?> DisableAllAnalyticsChannelsAsync(CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + "disableall";
            return _httpMethods.JsonPostWithoutContentAsync<bool?>(apiRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        public Task<bool> EnableMultipleAnalyticsChannelAsync(IReadOnlyList<int> channelDataIndexes, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + "multiple/enable";
            return _httpMethods.JsonPostAsync(channelDataIndexes, apiRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        public Task<IReadOnlyList<int>?> CopyMultipleAnalyticsChannelAsync(IReadOnlyList<int> channelDataIndexes, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + "multiple/copy";
            return _httpMethods.JsonPostWithThrowAsync<IReadOnlyList<int>, IReadOnlyList<int>>(channelDataIndexes, apiRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        public Task<bool> DisableMultipleAnalyticsChannelAsync(IReadOnlyList<int> channelDataIndexes, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + "multiple/disable";
            return _httpMethods.JsonPostAsync(channelDataIndexes, apiRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        public Task<GetSourceUniqueMarkerResponse?> GetAnalyticsSourceUniqueMarkerAsync(int channelId, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + channelId + "/unique_marker";
            return _httpMethods.JsonGetAsync<GetSourceUniqueMarkerResponse>(apiRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        [System.Obsolete]
        public Task<GetSourceUniqueMarkerResponse?> GetAnalyticsSourceUniqueMarkerAsync(string sourceMarker, RequestParameters parameters, CancellationToken cancellationToken)
        {
            string apiRoute = BaseRoute + "source/unique_marker";
            // The marker string goes to the JsonGetAsync overload that takes two type arguments,
            // along with the route BaseRoute plus "source/unique_marker" (for example
            // "channels/source/unique_marker"). How the marker is placed in the request is up to
            // that helper.
            return _httpMethods.JsonGetAsync<string, GetSourceUniqueMarkerResponse>(sourceMarker, apiRoute, parameters, JsonSerializerSettings, cancellationToken);
        }

        public Task<bool> ResetAnchorsVectors(int channelId, CancellationToken cancellationToken)
        {
            // With base "channels/" and id 12 this gives "channels/12/anchors". The reset is a
            // POST without a body, and its reply is read as bool.
            string apiRoute = BaseRoute + channelId + "/anchors";
            return _httpMethods.JsonPostWithoutContentAsync<bool>(apiRoute, RequestParameters, JsonSerializerSettings, cancellationToken);
        }

        /// <summary>
        /// Builds the same route and makes the same call as the overload above, but with
        /// RequestParameters given on each call.
        /// </summary>
        public Task<bool> ResetAnchorsVectors(int channelId, RequestParameters parameters, CancellationToken cancellationToken)
            => _httpMethods.JsonPostWithoutContentAsync<bool>(BaseRoute + channelId + "/anchors", parameters, JsonSerializerSettings, cancellationToken);
    }
}
