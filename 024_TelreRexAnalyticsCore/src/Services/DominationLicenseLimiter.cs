/*
 * Trims a channel configuration down to what a server license grants, spending per-module and
 * per-option counts from pools built from the license. Enabled non-external channels are taken up
 * to the channel limit. Each detector draws one module unit, face detectors may also draw liveness
 * and mask option units, and four tracking flags each draw one option unit. Enabled
 * external-source channels are then taken up to their own limit and passed through unchanged. The
 * result pairs the allowed channels with the ids of channels that lost a detector for lack of a
 * module unit.
 */
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Helpers;
using TelreRex.Analytics.Core.Protection;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Core.Services;

public class DominationLicenseLimiter
{
    public LicenseRestrictionResult RestrictByLicense(
        IReadOnlyDictionary<int, Configuration.Channel> channels,
        ServerInformation license)
    {
        var allowedChannels = new Dictionary<int, Configuration.Channel>();

        // These pools are decremented as units are granted, and the local functions below capture
        // them, so grants made for earlier channels reduce what later channels can get.
        var modulesPool = license.AvailableModules.ToDictionary();
        var optionsPool = license.AvailableOptions.ToDictionary();
        var unlicensedChannels = new HashSet<int>();

        // Disabled channels are dropped, and so are channels beyond MaxChannelsCount in the
        // dictionary's enumeration order; neither kind is reported as unlicensed.
        foreach (var (channelId, channel) in channels
                     .Where(c => c.Value.IsEnabled && !c.Value.IsExternalSourceChannel())
                     .Take(license.MaxChannelsCount))
        {
            AnalyticsSettings analytics = channel.Analytics;

            var licensedDetectors = new List<DetectorSettings>(analytics.Detectors.Count);
            foreach (var detector in analytics.Detectors)
            {
                var analyticsModule = new AnalyticsModule(detector.Engine, detector.GetType());

                // Example: with two units of a module and three channels using it, the first two
                // channels keep the detector. The third channel loses it and is listed as
                // unlicensed, but it is still kept with its other detectors.
                if (!TryTakeOne(analyticsModule))
                {
                    unlicensedChannels.Add(channelId);
                    continue;
                }

                if (detector is FaceRecognizerSettingsBase face)
                {
                    // An option unit is spent only when the feature is requested. A refused option
                    // just turns the feature off and does not mark the channel unlicensed.
                    var estimateLiveness = face.EstimateLiveness &&
                                           TryTakeOneOption(new AnalyticsModuleOption(detector.Engine, typeof(FaceLivenessOption)));

                    var detectMask = face.DetectMask && TryTakeOneOption(new AnalyticsModuleOption(detector.Engine, typeof(FaceRecognitionMaskDetectionOption)));

                    face.EstimateLiveness = estimateLiveness;
                    face.DetectMask = detectMask;
                    licensedDetectors.Add(face);

                    continue;
                }

                licensedDetectors.Add(detector);
            }

            var analyse = analytics.Analyse;
            // Tracking options are looked up under fixed engine names rather than a detector's
            // engine, and they are checked once per channel whatever detectors it has.
            var neuroTracking = analyse.NeuroTracking && TryTakeOneOption(new AnalyticsModuleOption("TelreRex", typeof(NeuroTrackingOption)));
            var neuroTracking3D = analyse.NeuroTracking3D && TryTakeOneOption(new AnalyticsModuleOption("TelreRex 3D", typeof(NeuroTracking3DOption)));
            var skeletonTracking = analyse.SkeletonTracking && TryTakeOneOption(new AnalyticsModuleOption("TelreRex", typeof(SkeletonTrackingOption)));
            var dynamicMode = analyse.DynamicMode && TryTakeOneOption(new AnalyticsModuleOption("TelreRex", typeof(DynamicModeOption)));
            analyse = analyse with
            {
                NeuroTracking = neuroTracking,
                NeuroTracking3D = neuroTracking3D,
                SkeletonTracking = skeletonTracking,
                DynamicMode = dynamicMode,
            };

            analytics = analytics with { Analyse = analyse, Detectors = licensedDetectors };
            allowedChannels.Add(channelId, channel with { Analytics = analytics });
        }

        // External-source channels are counted against MaxExternalChannelsCount separately and
        // need no module or option units.
        foreach (var (channelId, channel) in channels
                     .Where(c => c.Value.IsEnabled && c.Value.IsExternalSourceChannel())
                     .Take(license.MaxExternalChannelsCount))
        {
            allowedChannels.Add(channelId, channel);
        }

        var result = new LicenseRestrictionResult(allowedChannels, unlicensedChannels);

        return result;

        // The engine "RandomDemo" skips the pool lookup and is always granted. For every other
        // engine, a missing or non-positive count refuses the unit.
        bool TryTakeOne(AnalyticsModule module)
        {
            var count = 0;
            if (module.Engine != "RandomDemo" &&
                (!modulesPool.TryGetValue(module, out count) || count <= 0))
            {
                return false;
            }

            modulesPool[module] = count - 1;
            return true;
        }

        bool TryTakeOneOption(AnalyticsModuleOption moduleOption)
        {
            if (!optionsPool.TryGetValue(moduleOption, out var count) || count <= 0)
            {
                return false;
            }

            optionsPool[moduleOption] = count - 1;
            return true;
        }
    }
}
