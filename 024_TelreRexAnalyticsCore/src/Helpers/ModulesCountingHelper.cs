/*
 * Builds a UsedFeatures record of the analytics detectors and options that a filtered set of
 * channels turns on. Each channel that passes the predicate contributes its enabled analysis flags
 * as options. Each of its detectors is added as a module keyed by engine name and settings type.
 * Face recognizer flags and plate country groups are added as further options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Protection;
using TelreRex.Analytics.Core.Services;

namespace TelreRex.Analytics.Core.Helpers
{
    public static class ModulesCountingHelper
    {
        /// <summary>
        /// Channels that fail the predicate add nothing. If no channel passes, the freshly
        /// constructed UsedFeatures is returned untouched.
        /// </summary>
        public static UsedFeatures GetUsedFeatures(IEnumerable<Channel> channels, Func<Channel, bool> predicate)
        {
            var usedFeatures = new UsedFeatures();
            foreach (var channel in channels.Where(predicate))
            {
                // Each enabled analysis flag adds one option under a fixed module name. Several
                // flags share the name TelreRex and differ only by option type.
                if (channel.Analytics.Analyse.NeuroTracking)
                    usedFeatures.AddOrUpdateOption(new AnalyticsModuleOption("TelreRex", typeof(NeuroTrackingOption)));

                if (channel.Analytics.Analyse.NeuroTracking3D)
                    usedFeatures.AddOrUpdateOption(new AnalyticsModuleOption("TelreRex 3D", typeof(NeuroTracking3DOption)));

                if (channel.Analytics.Analyse.SkeletonTracking)
                    usedFeatures.AddOrUpdateOption(new AnalyticsModuleOption("TelreRex", typeof(SkeletonTrackingOption)));

                if (channel.Analytics.Analyse.DynamicMode)
                    usedFeatures.AddOrUpdateOption(new AnalyticsModuleOption("TelreRex", typeof(DynamicModeOption)));

                foreach (var settings in channel.Analytics.Detectors)
                {
                    // Every detector is recorded, whatever its type, under its concrete settings
                    // type and its engine name with any Debug suffix removed.
                    usedFeatures.AddOrUpdateDetector(new AnalyticsModule(GetValidEngineName(settings.Engine), settings.GetType()));
                    // Face recognizer subclasses also add one option for each enabled estimation
                    // flag, all under 3DiVi.
                    if (settings is FaceRecognizerSettingsBase fr)
                    {
                        if (fr.EstimateLiveness) usedFeatures.AddOrUpdateOption(new AnalyticsModuleOption("3DiVi", typeof(FaceLivenessOption)));
                        if (fr.DetectMask) usedFeatures.AddOrUpdateOption(new AnalyticsModuleOption("3DiVi", typeof(FaceRecognitionMaskDetectionOption)));
                        if (fr.EstimateAge) usedFeatures.AddOrUpdateOption(new AnalyticsModuleOption("3DiVi", typeof(FaceAgeEstimatorOption)));
                        if (fr.EstimateGender) usedFeatures.AddOrUpdateOption(new AnalyticsModuleOption("3DiVi", typeof(FaceGenderEstimatorOption)));
                        if (fr.EstimateEmotions) usedFeatures.AddOrUpdateOption(new AnalyticsModuleOption("3DiVi", typeof(FaceEmotionsEstimatorOption)));
                    }
                    if (settings is AutoPlateCoreDetectorSettings apc)
                    {
                        // Each group returned by CountryGroupUtils.GetGroups maps to its own
                        // PlateCore option.
                        var groups = CountryGroupUtils.GetGroups(apc.CountryGroups);
                        foreach (var countryGroup in groups)
                        {
                            switch (countryGroup)
                            {
                                case CountryGroups.Russia:
                                    usedFeatures.AddOrUpdateOption(new AnalyticsModuleOption("PlateCore", typeof(RussiaGroupOption)));
                                    break;
                                case CountryGroups.Cis:
                                    usedFeatures.AddOrUpdateOption(new AnalyticsModuleOption("PlateCore", typeof(CisGroupOption)));
                                    break;
                                case CountryGroups.America:
                                    usedFeatures.AddOrUpdateOption(new AnalyticsModuleOption("PlateCore", typeof(AmericaGroupOption)));
                                    break;
                                case CountryGroups.Asia:
                                    usedFeatures.AddOrUpdateOption(new AnalyticsModuleOption("PlateCore", typeof(AsiaGroupOption)));
                                    break;
                                case CountryGroups.Europa:
                                    usedFeatures.AddOrUpdateOption(new AnalyticsModuleOption("PlateCore", typeof(EuropeGroupOption)));
                                    break;
                                default:
                                    // A group value outside the five handled ones throws, which
                                    // aborts the whole count.
                                    throw new ArgumentOutOfRangeException();
                            }
                        }
                    }
                }
            }

            return usedFeatures;
        }

        /// <summary>
        /// A name ending in Debug loses every occurrence of Debug and then its trailing whitespace,
        /// so "PlateCore Debug" becomes "PlateCore". Names without the suffix pass through
        /// unchanged.
        /// </summary>
        private static string GetValidEngineName(string engine)
        {
            return engine.EndsWith("Debug") ? engine.Replace("Debug", string.Empty).TrimEnd() : engine;
        }
    }
}
