/*
 * Asynchronous contract for an HTTP client of an analytics server, covering channels, channel
 * sources, analytics settings, license, server info, storage, reboot, status and access settings.
 * Every call takes the server Uri and a timeout. Every call except GetServerInfoAsync also takes a
 * ServerUser. Parameter order is not uniform: some methods put the timeout or the user last, so
 * check each signature when adding an implementation or caller.
 */
using System;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Types;

namespace TelreRex.Analytics.Utils.HttpApi
{
    public interface IAnalyticServiceHttp
    {
        /// <summary>
        /// Returns summaries for all channels, while GetAnalyticsChannelAsync fetches one full
        /// channel by id.
        /// </summary>
        Task<ChannelInfo[]> GetAnalyticsChannelsInfoAsync(Uri address, TimeSpan timeOut, ServerUser user);
        
        Task<Channel> GetAnalyticsChannelAsync(Uri address, TimeSpan timeOut, int channelId, ServerUser user);

        /// <summary>
        /// Create takes only the channel, while update and delete also take the channel id.
        /// </summary>
        Task<bool> CreateAnalyticsChannelAsync(Uri address, TimeSpan timeOut, Channel channel, ServerUser user);
        
        Task<bool> UpdateAnalyticsChannelAsync(Uri address, TimeSpan timeOut, int channelId, Channel channel, ServerUser user);

        Task<bool> DeleteAnalyticsChannelAsync(Uri address, TimeSpan timeOut, int channelId, ServerUser user);

        Task<string> GetAnalyticsChannelSourceAsync(Uri address, TimeSpan timeOut, int channelId, ServerUser user);
        
        Task<bool> SetAnalyticsChannelSourceAsync(Uri address, TimeSpan timeOut, int channelId, string source, ServerUser user);
        
        Task<AnalyticsSettings> GetChannelAnalyticsSettingsAsync(Uri address, TimeSpan timeOut, int channelId, ServerUser user);

        Task<bool> SetChannelAnalyticsSettingsAsync(Uri address, TimeSpan timeOut, int channelId, 
            AnalyticsSettings analyticsSettings, ServerUser user);
        
        Task<LicenseInfo> GetServerLicenseInfoAsync(Uri address, TimeSpan timeOut, ServerUser user);

        Task<ServerInfo> GetServerInfoAsync(Uri address, TimeSpan timeOut);

        Task<bool> UpdateServerInfoAsync(Uri address, TimeSpan timeOut, ServerInfo serverInfo, ServerUser user);

        /// <summary>
        /// The result type is Exception rather than bool, and the storage settings come last, after
        /// the user.
        /// </summary>
        Task<Exception> CheckStorageConnection(Uri address, TimeSpan timeOut, ServerUser user,
            StorageConnectionSettings storageConnectionSettings);

        Task<StorageSettings> GetStorageSettingsAsync(Uri serviceUri, TimeSpan timeout, ServerUser serverUser);

        /// <summary>
        /// Here the timeout comes last, unlike GetStorageSettingsAsync.
        /// </summary>
        Task<bool> UpdateStorageSettingsAsync(Uri serviceUri, ServerUser serverUser, StorageSettings storageSettings,
            TimeSpan timeout);

        /// <summary>
        /// Yields no result value, only completion.
        /// </summary>
        Task SendRebootServerAsync(Uri serviceUri, TimeSpan timeout, ServerUser serverUser);

        /// <summary>
        /// Takes the user before the timeout, the reverse of most members here.
        /// </summary>
        Task<ServerStatus> GetServerStatusAsync(Uri serverUri, ServerUser serverUser, TimeSpan timeout);
        
        Task<AccessSettings> GetAccessSettings(Uri serviceUri, TimeSpan timeout, ServerUser serverUser);
        
        /// <summary>
        /// The settings come before the timeout and the user.
        /// </summary>
        Task<bool> SetAccessSettings(Uri serviceUri, AccessSettings accessSettings, TimeSpan timeout, ServerUser serverUser);
    }
}
