/*
 * Contract for a disposable analytics pipeline over a video source, carrying a channel ID, an
 * optional expiry time and a license-violation flag.
 */
using System.Threading.Tasks.Dataflow;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Configuration;
using System.Threading.Tasks;
using System;

namespace TelreRex.Analytics.Core
{
    public interface IAnalyticsPipeline : IDisposable
    {
        IVideoSource MediaSource { get; }

        int AnalyticsChannelID { get; set; }

        DateTime? ExpiresAt { get; set; }

        bool IsLicenseViolated { get; set; }

        /// <summary>
        /// Returns a Dataflow source block from which consumers receive FrameResult items.
        /// </summary>
        ISourceBlock<FrameResult> Configure(Channel channel);

        Task RunAsync();

        void Shutdown();
    }
}
