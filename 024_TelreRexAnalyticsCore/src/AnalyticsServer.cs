/*
 * Runs one analytics pipeline for each enabled channel of the server configuration and links each
 * pipeline's configured output into a message bus. The set of running pipelines is kept in step
 * with configuration changes: RunAsync starts pipelines for the current channels, raises Inited,
 * and then runs the bus. On each configuration change, ConfigurationAnalyzer compares every
 * channel's serialized image with the image recorded when that channel was last tracked. Changed
 * or vanished channels are stopped, and changed or new ones are started again. Licence errors and
 * expiry times are pushed onto every running pipeline as they change, and Dispose unsubscribes,
 * stops all pipelines and disposes the bus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Diagnostic;
using TelreRex.Analytics.Core.Protection;

namespace TelreRex.Analytics.Core
{
    public class AnalyticsServer : IDisposable
    {
        private readonly ILoggerFactory _loggerFactory;
        private readonly IPipelineComponentFactory _pipelineComponentFactory;
        private readonly IConfigurationManager _configurationManager;

        private readonly LicenseWatcher _licenseWatcher;

        private readonly ConfigurationAnalyzer _configurationAnalyzer = new ConfigurationAnalyzer();
        /// <summary>
        /// Maps each running pipeline to the disposable returned by the bus Link call.
        /// StopPipelines indexes this directly, so every pipeline in _pipelines needs an entry
        /// here.
        /// </summary>
        private readonly Dictionary<IAnalyticsPipeline, IDisposable> _links = new Dictionary<IAnalyticsPipeline, IDisposable>();
        private readonly IMessageBus _messageBus;
        private readonly LicenseCheckingReport _licenseCheckingReport;
        private readonly Func<IAnalyticsPipeline> _createExternalEventsPipeline;

        public event Action<AnalyticsServer> Inited;

        /// <summary>
        /// A channel of external events gets a pipeline of createExternalEventsPipeline when one is
        /// given; the watcher reads the licence files that licenseWatcherOptions name.
        /// </summary>
        public AnalyticsServer(IConfigurationManager configurationManager, ILoggerFactory loggerFactory, IPipelineComponentFactory pipelineComponentFactory,
            IVideoSourceService videoSourceService, IMessageBus messageBus, LicenseCheckingReport licenseCheckingReport,
            Func<IAnalyticsPipeline> createExternalEventsPipeline = null, LicenseWatcherOptions licenseWatcherOptions = null)
        {
            _createExternalEventsPipeline = createExternalEventsPipeline;
            VideoSourceService = videoSourceService ?? throw new ArgumentNullException(nameof(videoSourceService));
            _configurationManager = configurationManager ?? throw new ArgumentNullException(nameof(configurationManager));
            _loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
            _pipelineComponentFactory = pipelineComponentFactory ?? throw new ArgumentNullException(nameof(pipelineComponentFactory));
            _messageBus = messageBus ?? throw new ArgumentNullException(nameof(messageBus));
            _licenseCheckingReport = licenseCheckingReport ?? throw new ArgumentNullException(nameof(licenseCheckingReport));

            _licenseWatcher = new LicenseWatcher(_configurationManager, licenseCheckingReport, _configurationManager.UpdateServerInformation, licenseWatcherOptions);

            _configurationManager.CurrentConfigurationChanged += OnConfigurationChanged;
            _configurationManager.ServerInformationChanged += OnServerInformationChanged;
            _licenseCheckingReport.PropertyChanged += LicenseCheckingReportOnPropertyChanged;
        }

        /// <summary>
        /// Any property change on the report, whatever its name, copies HasAnyError onto every
        /// running pipeline again.
        /// </summary>
        private void LicenseCheckingReportOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            foreach (IAnalyticsPipeline pipeline in _pipelines)
            {
                pipeline.IsLicenseViolated = _licenseCheckingReport.HasAnyError;
            }
        }

        private IVideoSourceService VideoSourceService { get; }

        private void OnConfigurationChanged(object sender, EventArgs e)
        {
            try
            {
                ServerConfig newConfig = _configurationManager.CurrentConfiguration;
                ApplyNewConfig(newConfig);
            }
            catch (Exception ex)
            {
                // Failures are written to the console and swallowed, so the raiser of the event
                // never sees them. A throw partway through can leave some channels removed but not
                // yet re-added.
                Console.WriteLine(ex);
            }
        }

        public virtual bool DontTrackConfig { get; }

        private void ApplyNewConfig(ServerConfig newConfig)
        {
            // With DontTrackConfig set, every channel present in both the old and the new
            // configuration is restarted, even if its image is unchanged.
            _configurationAnalyzer.ForceRemove = DontTrackConfig;

            _configurationAnalyzer.ChannelsKeyToRemove(newConfig.Channels, out var channelsToAdd, out var channelsToRemove);

            // Removal runs first, so a changed channel's old pipeline is stopped and untracked
            // before its replacement is created under the same ID. Removing first also frees the
            // slots that ActiveChannels counts against MaxChannelsCount.
            RemoveChannels(channelsToRemove);
            AddChannels(newConfig, channelsToAdd);

            Inited?.Invoke(this);
        }

        private void AddChannels(ServerConfig newConfig, IReadOnlyList<int> channelsToAdd)
        {
            foreach (int channelID in channelsToAdd)
            {
                // Keys whose lookup fails or whose value is null are neither tracked nor started.
                if (newConfig.Channels.TryGetValue(channelID, out Channel channel) && channel != null)
                {
                    AddChannel(channelID, channel);
                }
            }
        }

        private void AddChannel(int channelID, Channel channel)
        {
            // Tracking happens before the enabled and limit checks, so a disabled or over-limit
            // channel is still recorded. For example, with MaxChannelsCount 2 and two pipelines
            // running, a third enabled channel is tracked but not started. It is only reconsidered
            // when its image changes or DontTrackConfig forces a restart. A channel whose
            // Configure call fails also stays tracked.
            _configurationAnalyzer.Track(channelID, channel);

            int maxAvailableChannels = _configurationManager.ServerInformation.MaxChannelsCount;

            if (!channel.IsEnabled || ActiveChannels >= maxAvailableChannels)
            {
                return;
            }

            // Channels the factory reports as analytics-result sources get the external-events
            // pipeline, but only when that delegate was supplied. All other channels get
            // CreateAnalyticsPipeline, which subclasses can override.
            IAnalyticsPipeline pipeline = _createExternalEventsPipeline != null && _pipelineComponentFactory.IsAnalyticsResultSource(channel)
                ? _createExternalEventsPipeline()
                : CreateAnalyticsPipeline(VideoSourceService, _loggerFactory, _pipelineComponentFactory);
            pipeline.AnalyticsChannelID = channelID;
            pipeline.ExpiresAt = _configurationManager.ServerInformation.ExpiresAt;
            pipeline.IsLicenseViolated = _licenseCheckingReport.HasAnyError;

            IDisposable link;
            try
            {
                // If Configure or Link throws, the pipeline never reaches _pipelines or _links, so
                // StopPipelines will not look for its link.
                link = _messageBus.Link(pipeline.Configure(channel));
            }
            catch (Exception e)
            {
                // A channel that can't be configured is left out; the others still start.
                _loggerFactory.CreateLogger<AnalyticsServer>().LogError(e, "Channel {Channel} can't be configured.", channelID);
                pipeline.Dispose();
                return;
            }

            // The field is replaced with a new array rather than changed in place. Loops over the
            // previous reference in the event handlers therefore keep iterating a stable snapshot.
            _pipelines = _pipelines.Append(pipeline).ToArray();

            _links[pipeline] = link;

            // The run task is not awaited. The continuation only observes a fault so it is not
            // left unobserved, and the error itself is dropped.
            pipeline.RunAsync().ContinueWith(_ => { }, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void RemoveChannels(IReadOnlyList<int> channelsToRemove)
        {
            List<IAnalyticsPipeline> pipelinesToRemove = new List<IAnalyticsPipeline>();

            // A single pass collects the pipelines whose channel ID is being removed and drops
            // them. ToArray forces the lambda to run before StopPipelines reads the collected
            // list.
            _pipelines = _pipelines.Where(pipeline =>
            {
                if (channelsToRemove.Contains(pipeline.AnalyticsChannelID))
                {
                    pipelinesToRemove.Add(pipeline);

                    return false;
                }

                return true;
            }).ToArray();

            StopPipelines(pipelinesToRemove);
        }

        [Diagnostic(DisplayName = "ActiveChannels")]
        public int ActiveChannels
        {
            // Counts running pipelines only, not configured channels. Disabled, over-limit and
            // failed channels do not count toward the limit checked in AddChannel.
            get => _pipelines.Count;
        }

        [Diagnostic(DisplayName = "Channels")]
        protected IReadOnlyList<IAnalyticsPipeline> _pipelines = Array.Empty<IAnalyticsPipeline>();

        /// <summary>
        /// Pipelines for the current configuration exist before Inited is raised. The returned task
        /// is the bus's own run task.
        /// </summary>
        public virtual Task RunAsync()
        {
            StartPipelines();

            Inited?.Invoke(this);

            return _messageBus.RunAsync();
        }

        private void StartPipelines()
        {
            IReadOnlyDictionary<int, Channel> channels = _configurationManager.CurrentConfiguration.Channels;

            AddChannels(_configurationManager.CurrentConfiguration, channels.Keys.ToArray());
        }

        protected virtual IAnalyticsPipeline CreateAnalyticsPipeline(IVideoSourceService videoSourceService,
            ILoggerFactory loggerFactory, IPipelineComponentFactory pipelineComponentFactory)
        {
            return new AnalyticsPipeline(videoSourceService, loggerFactory, pipelineComponentFactory);
        }

        /// <summary>
        /// Only ExpiresAt is refreshed here; the licence-violation flag is handled by the report
        /// handler.
        /// </summary>
        private void OnServerInformationChanged(object sender, EventArgs e)
        {
            foreach (IAnalyticsPipeline pipeline in _pipelines)
            {
                pipeline.ExpiresAt = _configurationManager.ServerInformation.ExpiresAt;
            }
        }

        public virtual void Dispose()
        {
            _licenseCheckingReport.PropertyChanged -= LicenseCheckingReportOnPropertyChanged;
            _configurationManager.CurrentConfigurationChanged -= OnConfigurationChanged;
            _configurationManager.ServerInformationChanged -= OnServerInformationChanged;

            _licenseWatcher.Dispose();
            // The field is cleared before stopping, so ActiveChannels reports zero while the old
            // pipelines shut down.
            IReadOnlyList<IAnalyticsPipeline> pipelinesToRemove = _pipelines;
            _pipelines = Array.Empty<IAnalyticsPipeline>();
            StopPipelines(pipelinesToRemove);

            _messageBus.Dispose();
        }

        /// <summary>
        /// Two passes: every pipeline is untracked and shut down before any bus link or pipeline is
        /// disposed.
        /// </summary>
        private void StopPipelines(IReadOnlyList<IAnalyticsPipeline> pipelines)
        {
            foreach (IAnalyticsPipeline pipeline in pipelines)
            {
                _configurationAnalyzer.Untrack(pipeline.AnalyticsChannelID);
                pipeline.Shutdown();
            }

            foreach (IAnalyticsPipeline pipeline in pipelines)
            {
                _links[pipeline].Dispose();
                _links.Remove(pipeline);

                pipeline.Dispose();
            }
        }
    }

    internal class ConfigurationAnalyzer
    {
        public bool ForceRemove { get; set; }

        /// <summary>
        /// Holds the channel ID and JSON image recorded by Track; Untrack removes the entry.
        /// </summary>
        private readonly Dictionary<int, string> _oldChannels = new Dictionary<int, string>();

        /// <summary>
        /// Example: old {1:A, 2:B, 4:D} and new {1:A, 2:B2, 3:C} give add [2, 3] and remove [2, 4].
        /// ID 1 is unchanged and left out, unless ForceRemove puts it in both lists. Changed IDs
        /// come first in the remove list, followed by IDs that vanished.
        /// </summary>
        public void ChannelsKeyToRemove(IReadOnlyDictionary<int, Channel>  newChannels, out IReadOnlyList<int> channelsToAdd, out IReadOnlyList<int> channelsToRemove)
        {
            Dictionary<int, string> dictNew = newChannels.ToDictionary(kvp => kvp.Key, kvp => GetImage(kvp.Value));
            List<int> removeKeyList = new List<int>();
            List<int> addKeyList = new List<int>();

            foreach (KeyValuePair<int, string> kvp in dictNew)
            {
                if (_oldChannels.ContainsKey(kvp.Key))
                {
                    if (ForceRemove || _oldChannels[kvp.Key] != kvp.Value)
                    {
                        removeKeyList.Add(kvp.Key);
                        addKeyList.Add(kvp.Key);
                    }
                }
                else
                {
                    addKeyList.Add(kvp.Key);
                }
            }

            foreach (KeyValuePair<int,string> kvp in _oldChannels)
            {
                if (!dictNew.ContainsKey(kvp.Key))
                {
                    removeKeyList.Add(kvp.Key);
                }
            }

            channelsToAdd = addKeyList;
            channelsToRemove = removeKeyList;
        }

        public void Track(int channelID, Channel channel)
        {
            _oldChannels[channelID] = GetImage(channel);
        }

        public void Untrack(int channelID)
        {
            _oldChannels.Remove( channelID );
        }

        /// <summary>
        /// Serializes with TypeNameHandling.Auto, so type names are written for members whose
        /// runtime type differs from the declared one. A change of concrete type therefore alters
        /// the image. When Source.VirtualTest is non-null, its own serialization is appended, so
        /// the image also differs whenever that section's serialized form does.
        /// </summary>
        private static string GetImage(Channel channel)
        {
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(channel, new Newtonsoft.Json.JsonSerializerSettings
            {
                TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto
            });

            VirtualTestConfigSection virtualTest = channel.Source.VirtualTest;

            if (virtualTest == null)
            {
                return json;
            }

            string virtualTestJson = Newtonsoft.Json.JsonConvert.SerializeObject(virtualTest, new Newtonsoft.Json.JsonSerializerSettings
            {
                TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto
            });

            return json + virtualTestJson;
        }
    }
}
