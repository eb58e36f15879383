/*
 * Holds one channel's analysis options as bindable properties, each raising a change notification
 * only when its value actually changes. Values are filled either with fixed defaults or copied
 * from the SDK's options object, with every SDK enum translated member by member into this
 * namespace's matching enum. Any SDK enum value without a mapping throws
 * ArgumentOutOfRangeException from the constructor, so no partly converted object is returned.
 */
using System;
using ConfigGUI.ViewModel.EditChannelModules;
using AnalysisFrameRateApi = TelreRex.Analytics.SDK.AnalysisFrameRate;
using AnalysisFrameScaleApi = TelreRex.Analytics.SDK.AnalysisFrameScale;
using ShadowAnalyseTypeApi = TelreRex.Analytics.SDK.ShadowAnalyseType;
using LightsAnalyseTypeApi = TelreRex.Analytics.SDK.LightsAnalyseType;
using ProcessorTypeApi = TelreRex.Analytics.SDK.ProcessorType;
using RegionAnalyseTypeApi = TelreRex.Analytics.SDK.RegionAnalyseType;
using EqualizeHistogramApi = TelreRex.Analytics.SDK.EqualizeHistogram;

namespace ConfigGUI.Model.Data;

/// <summary>
/// Every setter follows the same pattern: compare with the stored value, return if they are equal,
/// otherwise store it and call OnPropertyChanged with the property's name.
/// </summary>
public sealed class AnalyseOptions : NotifyObject {
    /// <summary>
    /// Backing fields start at their type defaults. An assignment in a constructor that equals that
    /// default returns early and raises no notification.
    /// </summary>
    private AnalysisFrameRate _analysisFrameRate;
    private int _frameNumber;
    private AnalysisFrameScale _analysisFrameScale;
    private bool _sceneChangeAnalysis;
    private bool _neuroTracking;
    private bool _neuroTracking3D;
    private bool _skeletonTracking;
    private ShadowAnalyseType _shadows;
    private LightsAnalyseType _lights;
    private RegionAnalyseType _classRegion;
    private ProcessorType _processor;
    private int _processorId;
    private EqualizeHistogram _equalize;
    private bool _dynamicMode;
    private bool _displayZone;

    public AnalysisFrameRate AnalysisFrameRate {
        get => _analysisFrameRate;
        set {
            // The early return stops a repeated assignment from raising a notification, which also
            // keeps bound views from reacting to values that did not change.
            if (value == _analysisFrameRate) return;
            _analysisFrameRate = value;
            OnPropertyChanged(nameof(AnalysisFrameRate));
        }
    }

    public int FrameNumber {
        get => _frameNumber;
        set {
            if (value == _frameNumber) return;
            _frameNumber = value;
            OnPropertyChanged(nameof(FrameNumber));
        }
    }

    public AnalysisFrameScale AnalysisFrameScale {
        get => _analysisFrameScale;
        set {
            if (value == _analysisFrameScale) return;
            _analysisFrameScale = value;
            OnPropertyChanged(nameof(AnalysisFrameScale));
        }
    }

    public bool SceneChangeAnalysis {
        get => _sceneChangeAnalysis;
        set {
            if (value == _sceneChangeAnalysis) return;
            _sceneChangeAnalysis = value;
            OnPropertyChanged(nameof(SceneChangeAnalysis));
        }
    }


    public bool NeuroTracking {
        get => _neuroTracking;
        set {
            if (value == _neuroTracking) return;
            _neuroTracking = value;
            OnPropertyChanged(nameof(NeuroTracking));
        }
    }

    public bool NeuroTracking3D {
        get => _neuroTracking3D;
        set {
            if (value == _neuroTracking3D) return;
            _neuroTracking3D = value;
            OnPropertyChanged(nameof(NeuroTracking3D));
        }
    }

    public bool SkeletonTracking {
        get => _skeletonTracking;
        set {
            if (value == _skeletonTracking) return;
            _skeletonTracking = value;
            OnPropertyChanged(nameof(SkeletonTracking));
        }
    }

    public ShadowAnalyseType Shadows {
        get => _shadows;
        set {
            if (value == _shadows) return;
            _shadows = value;
            OnPropertyChanged(nameof(Shadows));
        }
    }

    public LightsAnalyseType Lights {
        get => _lights;
        set {
            if (value == _lights) return;
            _lights = value;
            OnPropertyChanged(nameof(Lights));
        }
    }

    public RegionAnalyseType ClassRegion {
        get => _classRegion;
        set {
            if (value == _classRegion) return;
            _classRegion = value;
            OnPropertyChanged(nameof(ClassRegion));
        }
    }

    public ProcessorType Processor {
        get => _processor;
        set {
            if (value == _processor) return;
            _processor = value;
            OnPropertyChanged(nameof(Processor));
        }
    }

    public int ProcessorId {
        get => _processorId;
        set {
            if (value == _processorId) return;
            _processorId = value;
            OnPropertyChanged(nameof(ProcessorId));
        }
    }

    public EqualizeHistogram Equalize {
        get => _equalize;
        set {
            if (value == _equalize) return;
            _equalize = value;
            OnPropertyChanged(nameof(Equalize));
        }
    }
    
    public bool DynamicMode {
        get => _dynamicMode;
        set {
            if (value == _dynamicMode) return;
            _dynamicMode = value;
            OnPropertyChanged(nameof(DynamicMode));
        }
    }
    
    public bool DisplayZone {
        get => _displayZone;
        set {
            if (value == _displayZone) return;
            _displayZone = value;
            OnPropertyChanged(nameof(DisplayZone));
        }
    }

    /// <summary>
    /// Sets only frame number, rate, scale and three tracking flags. Shadows, Lights, ClassRegion,
    /// Processor, ProcessorId, Equalize, DynamicMode and DisplayZone keep their default field
    /// values, so DisplayZone is false here but true after the SDK constructor.
    /// </summary>
    public AnalyseOptions() {
        // Frame number goes from 0 to 10, so this assignment stores the value and notifies. The
        // false flags below equal their defaults and do not notify.
        SetFrameNumber(10);
        SetFrameRate(AnalysisFrameRateApi.Auto);
        SetFrameScale(AnalysisFrameScaleApi.Optimal);
        SetSceneChangeAnalysis(false);
        NeuroTracking = false;
        NeuroTracking3D = false;
        SetSkeletonTracking(false);
    }

    /// <summary>
    /// Copies each SDK option through the setters or converters. FrameNumber and ProcessorId are
    /// copied unchanged, with no range check. DisplayZone is not read from the SDK object and is
    /// always set to true.
    /// </summary>
    public AnalyseOptions(TelreRex.Analytics.SDK.AnalyseOptions options) {
        SetFrameNumber(options.FrameNumber);
        SetFrameRate(options.FrameRate);
        SetFrameScale(options.FrameScale);
        SetSceneChangeAnalysis(options.SceneChangeAnalysis);
        // Each Convert overload is picked by the static type of its argument, so these four lines
        // call four different mappings.
        Shadows = Convert(options.Shadows);
        Lights = Convert(options.Lights);
        ClassRegion = Convert(options.ClassRegion);
        DynamicMode = options.DynamicMode;
        Processor = Convert(options.Processor);
        SetProcessorId(options.ProcessorId);
        Equalize = Convert(options.Equalize);
        NeuroTracking = options.NeuroTracking;
        NeuroTracking3D = options.NeuroTracking3D;
        SetSkeletonTracking(options.SkeletonTracking);
        DisplayZone = true;
    }
    
    /// <summary>
    /// Maps the SDK frame-rate enum by matching member names. Any value outside Auto, CameraRate
    /// and UseFps throws rather than falling back to a default.
    /// </summary>
    private void SetFrameRate(AnalysisFrameRateApi optionsFrameRate) {
        switch (optionsFrameRate) {
            case AnalysisFrameRateApi.Auto:
                AnalysisFrameRate = AnalysisFrameRate.Auto;
                break;
            case AnalysisFrameRateApi.CameraRate:
                AnalysisFrameRate = AnalysisFrameRate.CameraRate;
                break;
            case AnalysisFrameRateApi.UseFps:
                AnalysisFrameRate = AnalysisFrameRate.UseFps;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(optionsFrameRate), optionsFrameRate, null);
        }
    }

    /// <summary>
    /// These Set helpers are one-line pass-throughs to the property setters, so the equality check
    /// and notification still apply.
    /// </summary>
    private void SetFrameNumber(int optionsFrameNumber) {
        FrameNumber = optionsFrameNumber;
    }
    
    private void SetProcessorId(int optionsProcessorId) {
        ProcessorId = optionsProcessorId;
    }

    /// <summary>
    /// Maps all seven SDK frame-scale members by name. For example, VeryLow in the SDK becomes
    /// VeryLow here, and an undefined numeric value such as a cast integer reaches the default
    /// branch and throws.
    /// </summary>
    private void SetFrameScale(AnalysisFrameScaleApi optionsFrameScale) {
        switch (optionsFrameScale) {
            case AnalysisFrameScaleApi.Optimal:
                AnalysisFrameScale = AnalysisFrameScale.Optimal;
                break;
            case AnalysisFrameScaleApi.VeryLow:
                AnalysisFrameScale = AnalysisFrameScale.VeryLow;
                break;
            case AnalysisFrameScaleApi.Low:
                AnalysisFrameScale = AnalysisFrameScale.Low;
                break;
            case AnalysisFrameScaleApi.Normal:
                AnalysisFrameScale = AnalysisFrameScale.Normal;
                break;
            case AnalysisFrameScaleApi.High:
                AnalysisFrameScale = AnalysisFrameScale.High;
                break;
            case AnalysisFrameScaleApi.VeryHigh:
                AnalysisFrameScale = AnalysisFrameScale.VeryHigh;
                break;
            case AnalysisFrameScaleApi.Original:
                AnalysisFrameScale = AnalysisFrameScale.Original;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(optionsFrameScale), optionsFrameScale, null);
        }
    }

    private void SetSceneChangeAnalysis(bool sceneChangeAnalysis) {
        SceneChangeAnalysis = sceneChangeAnalysis;
    }

    private void SetSkeletonTracking(bool skeletonTracking) {
        SkeletonTracking = skeletonTracking;
    }

    /// <summary>
    /// Shadows and Lights share the same three members (Default, Remove, DoNotRemove) but are
    /// separate enums, so they need separate overloads.
    /// </summary>
    private static ShadowAnalyseType Convert(ShadowAnalyseTypeApi value) => value switch {
        ShadowAnalyseTypeApi.Default => ShadowAnalyseType.Default,
        ShadowAnalyseTypeApi.Remove => ShadowAnalyseType.Remove,
        ShadowAnalyseTypeApi.DoNotRemove => ShadowAnalyseType.DoNotRemove,
        _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
    };

    private static LightsAnalyseType Convert(LightsAnalyseTypeApi value) => value switch {
        LightsAnalyseTypeApi.Default => LightsAnalyseType.Default,
        LightsAnalyseTypeApi.Remove => LightsAnalyseType.Remove,
        LightsAnalyseTypeApi.DoNotRemove => LightsAnalyseType.DoNotRemove,
        _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
    };

    /// <summary>
    /// Covers seven region modes. A member added to the SDK enum without a case here makes the SDK
    /// constructor throw.
    /// </summary>
    private static RegionAnalyseType Convert(RegionAnalyseTypeApi value) => value switch {
        RegionAnalyseTypeApi.FullFrameOnMotion => RegionAnalyseType.FullFrameOnMotion,
        RegionAnalyseTypeApi.OrigFrameOnMotion => RegionAnalyseType.OrigFrameOnMotion,
        RegionAnalyseTypeApi.Default => RegionAnalyseType.Default,
        RegionAnalyseTypeApi.Motion => RegionAnalyseType.Motion,
        RegionAnalyseTypeApi.Tracked => RegionAnalyseType.Tracked,
        RegionAnalyseTypeApi.FullFrame => RegionAnalyseType.FullFrame,
        RegionAnalyseTypeApi.OrigFrame => RegionAnalyseType.OrigFrame,
        _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
    };

    /// <summary>
    /// Only CPU and GPUCUDA are accepted. Any other processor value throws.
    /// </summary>
    private static ProcessorType Convert(ProcessorTypeApi value) => value switch {
        ProcessorTypeApi.CPU => ProcessorType.CPU,
        ProcessorTypeApi.GPUCUDA => ProcessorType.GPUCUDA,
        _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
    };

    /// <summary>
    /// Translates the three-state histogram setting: Default, On and Off map to the members of the
    /// same name.
    /// </summary>
    private static EqualizeHistogram Convert(EqualizeHistogramApi value) => value switch {
        EqualizeHistogramApi.Default => EqualizeHistogram.Default,
        EqualizeHistogramApi.On => EqualizeHistogram.On,
        EqualizeHistogramApi.Off => EqualizeHistogram.Off,
        _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
    };
}
