/*
 * Resolves a channel group by id from a specific server, cached through CacheService. On a cache
 * miss it asks that server's channel-groups manager for this one id and keeps the first group
 * returned.
 */
using LazyCache;
using TelreRex.Client.SDK;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelreRex.Client.Models
{
    public class ChannelGroupsDictionaryService : CacheService<ChannelsGroup>, IChannelGroupsDictionaryService
    {
        private IChannelGroupsService ChannelGroupsService { get; }

        public ChannelGroupsDictionaryService(IAppCache cache, IChannelGroupsService channelGroupsService)
            : base(cache)
        {
            ChannelGroupsService = channelGroupsService ?? throw new ArgumentNullException(nameof(channelGroupsService));
        }

        protected override async Task<ChannelsGroup> InternalFetchValueAsync(Marker source, string value)
        {
            var channelGroups = ChannelGroupsService.TryGetManager(source);
            // Thrown when no manager exists for the marker. The base class retries this three
            // times, and then FindValueAsync returns null.
            if (channelGroups is null)
                throw new ArgumentException($"No server connected!", nameof(source));
            var channelGroupRequest = new GetChannelGroupRequest(new[] { value });
            var res = await channelGroups.GetGroupsAsync(channelGroupRequest, CreateTimeoutToken()).ConfigureAwait(false);
            // Null when the server returns no group for the id.
            return res.Groups.FirstOrDefault();
        }

        public Task<ChannelsGroup> GetChannelGroupsAsync(string channelGroupID, Marker source)
        {
            return FindValueAsync(channelGroupID, source);
        }
    }
}
