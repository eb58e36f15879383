using System;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// A channel's pipeline whose frame results come from something other than the video pipe:
    /// what it holds is disposed with it, its runs end with its lifetime, and the end of its
    /// dataflow is logged. The server runs it as any other channel's pipeline.
    /// </summary>
    public abstract class AnalyticsPipelineBase : IAnalyticsPipeline
    {
        protected CancellationTokenSource Lifetime { get; } = new();

        protected CompositeDisposable Disposables { get; } = new();

        protected abstract ILogger Logger { get; }

        protected abstract string PipelineLabel { get; }

        protected string LastErrorValue { get; private set; } = string.Empty;

        public abstract int AnalyticsChannelID { get; set; }

        public abstract string ChannelName { get; set; }

        public abstract DateTime? ExpiresAt { get; set; }

        public bool IsLicenseViolated { get; set; }

        /// <summary>
        /// Such a pipeline reads no video source.
        /// </summary>
        public virtual IVideoSource MediaSource => null;

        public abstract ISourceBlock<ImagedFrameResult> Configure(ChannelWithMetadata channel);

        public ISourceBlock<FrameResult> Configure(Channel channel)
        {
            ChannelName = channel.Name;
            return Configure(new ChannelWithMetadata(channel, AnalyticsChannelID, !IsLicenseViolated));
        }

        public abstract Task RunAsync();

        protected void SetLastError(Exception exception) => LastErrorValue = exception.Message;

        protected void TrackCompletion(IDataflowBlock block) =>
            block.Completion.ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    SetLastError(task.Exception!.GetBaseException());
                    Logger.LogError(task.Exception, "{Pipeline} of channel {Channel} failed.", PipelineLabel, AnalyticsChannelID);
                }
                else
                    Logger.LogInformation("{Pipeline} of channel {Channel} completed.", PipelineLabel, AnalyticsChannelID);
            }, TaskScheduler.Default);

        /// <summary>
        /// Runs on disposal before the lifetime ends.
        /// </summary>
        protected virtual void DisposeBeforeCancel()
        {
        }

        public void Shutdown() => Lifetime.Cancel();

        public void Dispose()
        {
            DisposeBeforeCancel();
            Lifetime.Cancel();
            Disposables.Dispose();
            Lifetime.Dispose();
        }
    }
}
