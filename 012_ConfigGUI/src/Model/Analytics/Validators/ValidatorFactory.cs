/*
 * Builds validator objects for detector settings, picking constructors from static lookup tables
 * keyed by the settings' runtime type. GetValidators returns up to three separate validators for
 * one detector: one over the detector settings, one over the general analytics settings and one
 * over the video source. GetCompositeValidators walks a set of detectors and builds one composite
 * validator per detector, each given all three inputs together. Types with no table entry add
 * nothing, so an unregistered detector type yields no validation instead of an error.
 */
using System;
using System.Collections.Generic;
using ConfigGUI.Model.Data;
using TelreRex.Analytics.SDK;
using AnalyticsSettings = ConfigGUI.Model.Data.AnalyticsSettings;

namespace ConfigGUI.Model.Analytics.Validators;

public static class ValidatorFactory {
    /// <summary>
    /// Every lookup is keyed by the detector settings' exact runtime type, even for the
    /// general-settings and video-source tables. A derived settings class with no entry of its own
    /// matches nothing. A null detectorSettings throws at GetType. The result has between zero and
    /// three items.
    /// </summary>
    internal static IEnumerable<AnalyticsValidator> GetValidators(
        DetectorSettings detectorSettings, AnalyticsSettings analyticsSettings,
        VideoSourceData videoSourceData) {
        var validators = new List<AnalyticsValidator>();
        
        if (DetectorSettingsValidators.TryGetValue(detectorSettings.GetType(), out var detValidatorFactory))
            validators.Add(detValidatorFactory(detectorSettings));
        
        if (AnalyticsSettingsValidators.TryGetValue(detectorSettings.GetType(), out var genValidatorFactory))
            validators.Add(genValidatorFactory(analyticsSettings));
        
        if (VideoSourceValidators.TryGetValue(detectorSettings.GetType(), out var vidValidatorFactory))
            validators.Add(vidValidatorFactory(videoSourceData));
        
        return validators;
    }

    public static IEnumerable<BaseCompositeAnalyticsValidator> GetCompositeValidators(
        Dictionary<AnalyticsDetectorType, DetectorSettings> detectorSettings,
        AnalyticsSettings analyticsSettings, VideoSourceData videoSourceData) {
        var validators = new List<BaseCompositeAnalyticsValidator>();
        // Only the values are used. Settings whose type has no entry are skipped, so an empty or
        // fully unregistered dictionary gives an empty list.
        foreach (var (_, setting) in detectorSettings) {
            if (CompositeValidators.TryGetValue(setting.GetType(), out var factory))
                validators.Add(factory(setting, analyticsSettings, videoSourceData));
        }

        return validators;
    }
    
    /// <summary>
    /// Each cast inside these lambdas cannot fail, because the entry is only reached when the
    /// runtime type equals its key.
    /// </summary>
    private static readonly IReadOnlyDictionary<Type, Func<DetectorSettings, AnalyticsValidator>> DetectorSettingsValidators =
        new Dictionary<Type, Func<DetectorSettings, AnalyticsValidator>> {
            [typeof(HardhatControlDetectorSettings)] = det => new HardhatDetectorSettingsValidator((HardhatControlDetectorSettings) det),
            [typeof(SmokingControlDetectorSettings)] = det => new SmokingDetectorSettingsValidator((SmokingControlDetectorSettings)det)
        };
    
    private static readonly IReadOnlyDictionary<Type, Func<AnalyticsSettings, AnalyticsValidator>> AnalyticsSettingsValidators =
        new Dictionary<Type, Func<AnalyticsSettings, AnalyticsValidator>> {
            [typeof(HardhatControlDetectorSettings)] = scn => new HardhatGeneralSettingsValidator(scn),
            [typeof(SmokingControlDetectorSettings)] = scn => new SmokingGeneralSettingsValidator(scn)
        };
    
    private static readonly IReadOnlyDictionary<Type, Func<VideoSourceData, AnalyticsValidator>> VideoSourceValidators =
        new Dictionary<Type, Func<VideoSourceData, AnalyticsValidator>> {
            [typeof(HardhatControlDetectorSettings)] = vid => new HardhatVideoSourceValidator(vid),
            [typeof(SmokingControlDetectorSettings)] = vid => new SmokingVideoSourceValidator(vid)
        };

    /// <summary>
    /// Holds the same detector types as the three tables above, so every detector that gets single
    /// validators also gets a composite one.
    /// </summary>
    private static readonly
        IReadOnlyDictionary<Type, Func<DetectorSettings, AnalyticsSettings, VideoSourceData,
            BaseCompositeAnalyticsValidator>> CompositeValidators =
            new Dictionary<Type, Func<DetectorSettings, AnalyticsSettings, VideoSourceData, BaseCompositeAnalyticsValidator>>() {
                [typeof(HardhatControlDetectorSettings)] = (det, gen, vid) =>
                    new HardhatCompositeValidator((HardhatControlDetectorSettings)det, gen, vid),
                [typeof(SmokingControlDetectorSettings)] = (det, gen, vid) =>
                    new SmokingCompositeValidator((SmokingControlDetectorSettings)det, gen, vid)
            };
}
