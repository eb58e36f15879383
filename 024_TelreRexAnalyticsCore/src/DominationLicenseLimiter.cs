/*
 * Cuts channel analytics down to what the server license pays for. Only enabled channels are kept,
 * up to the licensed channel count. Each kept channel's detectors and analyse flags then draw from
 * shared pools of module and option counts, and each successful draw takes one unit. The pools
 * live for one RestrictByLicense call, so channels enumerated earlier take licenses first. Each
 * channel is rebuilt with record with-expressions, and the filtered result goes into a new
 * dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Protection;

namespace TelreRex.Analytics.Core
{
    public class DominationLicenseLimiter
    {
        /// <summary>
        /// Remaining counts for this call. The helpers below decrement the entries, so every
        /// channel in the loop shares the same budget.
        /// </summary>
        private struct ChannelLimiterContext
        {
            /// <summary>
            /// Кол-во модулей (query).
            /// </summary>
            public Dictionary<AnalyticsModule, int> modulesPool;

            /// <summary>
            /// Кол-во опций/возможностей (options).
            /// </summary>
            public Dictionary<AnalyticsModuleOption, int> optionsPool;
        }

        public IReadOnlyDictionary<int, Channel> RestrictByLicense(
            IReadOnlyDictionary<int, Channel> channels,
            ServerInformation license)
        {
            Dictionary<int, Channel> filteredChannels = new Dictionary<int, Channel>();
            ChannelLimiterContext Context;
            // The pools start from the license's available counts. A module or option with no
            // entry counts as unavailable.
            Context.modulesPool = license.AvailableModules.ToDictionary();
            Context.optionsPool = license.AvailableOptions.ToDictionary();

            // Disabled channels, and enabled ones past MaxChannelsCount, are left out of the
            // result entirely rather than being switched off. For example, with five enabled
            // channels and a limit of 3, only the first three in the dictionary's enumeration
            // order are kept.
            foreach ((int channelId, Channel channel) in channels
                         .Where(c => c.Value.IsEnabled)
                         .Take(license.MaxChannelsCount))
            {
                AnalyticsSettings channelSettings = channel.Analytics;

                // Пересоздание прежде списка под новый.
                List<DetectorSettings> restrictDetectors = new(channelSettings.Detectors.Count);
                foreach (DetectorSettings detector in channelSettings.Detectors)
                {
                    // The module key is the detector's engine plus its settings type. If that key
                    // has no count left, the detector is dropped from this channel. For example,
                    // with a count of 2, a third channel with the same detector loses it.
                    if (!TryAttachModule(
                            new AnalyticsModule(detector.Engine, detector.GetType()),
                            ref Context))
                        continue;

                    // Face options are only tried after the module itself was attached. Because &&
                    // short-circuits, an option unit is spent only when the setting was requested.
                    if (detector is FaceRecognizerSettingsBase faceRecognizerSettings)
                    {
                        bool estimateLiveness = faceRecognizerSettings.EstimateLiveness &&
                                                TryAttachModuleOption(new AnalyticsModuleOption(detector.Engine, typeof(FaceLivenessOption)), ref Context);
                        bool detectMask = faceRecognizerSettings.DetectMask && TryAttachModuleOption(new AnalyticsModuleOption(detector.Engine, typeof(FaceRecognitionMaskDetectionOption)),
                            ref Context);

                        faceRecognizerSettings.EstimateLiveness = estimateLiveness;
                        faceRecognizerSettings.DetectMask = detectMask;
                        restrictDetectors.Add(faceRecognizerSettings);
                        continue;
                    }

                    restrictDetectors.Add(detector);
                }

                AnalyseSettings analyseSettings = channelSettings.Analyse;

                // Each analyse flag stays true only if it was requested and its option could be
                // attached. Initializers run in written order, so NeuroTracking draws before
                // NeuroTracking3D, SkeletonTracking and DynamicMode. These option keys use fixed
                // engine names, not the detectors' engines.
                Channel nextChannel = channel with
                {
                    Analytics = channelSettings with
                    {
                        Analyse = analyseSettings with
                        {
                            NeuroTracking = analyseSettings.NeuroTracking
                                            && TryAttachModuleOption(
                                                new AnalyticsModuleOption("TelreRex", typeof(NeuroTrackingOption)),
                                                ref Context),
                            NeuroTracking3D = analyseSettings.NeuroTracking3D
                                              && TryAttachModuleOption(
                                                  new AnalyticsModuleOption("TelreRex 3D", typeof(NeuroTracking3DOption)),
                                                  ref Context),
                            SkeletonTracking = analyseSettings.SkeletonTracking
                                               && TryAttachModuleOption(
                                                   new AnalyticsModuleOption("TelreRex", typeof(SkeletonTrackingOption)),
                                                   ref Context),
                            DynamicMode = analyseSettings.DynamicMode
                                          && TryAttachModuleOption(
                                              new AnalyticsModuleOption("TelreRex", typeof(DynamicModeOption)),
                                              ref Context)
                        },
                        Detectors = restrictDetectors
                    }
                };

                filteredChannels.Add(channelId, nextChannel);
            }

            return filteredChannels;
        }

        private static bool TryAttachModule(AnalyticsModule module, ref ChannelLimiterContext context)
        {
            int value = default;

            // For this engine the pool lookup is skipped, so value stays 0. The write below then
            // stores -1 under this key, which is never checked for this engine.
            if (module.Engine == "RandomDemo")
            {
                // Для демо детектора всегда позволяем работать.
            }
            else if (!context.modulesPool.TryGetValue(module, out value) || value <= 0)
            {
                return false;
            }

            context.modulesPool[module] = value - 1;

            return true;
        }

        private static bool TryAttachModuleOption(AnalyticsModuleOption moduleOption, ref ChannelLimiterContext context)
        {
            // Options have no engine bypass. A missing key or a non-positive count rejects the
            // option.
            if (!context.optionsPool.TryGetValue(moduleOption, out int value) || value <= 0)
            {
                return false;
            }

            context.optionsPool[moduleOption] = value - 1;
            return true;
        }
    }
}
