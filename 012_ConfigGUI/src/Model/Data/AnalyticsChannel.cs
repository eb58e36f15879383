/*
 * Holds one analytics channel as the configuration GUI edits it and turns it into the SDK's
 * Channel. Setters go through NotifyObject.RaisePropertyChanged. Because of
 * MemberSerialization.OptIn, only members marked JsonProperty are written to JSON, so
 * OriginalState is not. CreateChannelOriginal stores the current JSON in OriginalState.
 * GetChannelOriginal rebuilds a separate copy from that JSON, and GetChannelCurrentSerialized
 * yields a string in the same format. ConstructSdkChannel copies the nested settings field by
 * field, mapping each GUI enum onto its SDK counterpart through switch expressions.
 */
#nullable enable
using System;
using System.Drawing;
using System.Linq;
using ConfigGUI.Services;
using ConfigGUI.Utils;
using ConfigGUI.ViewModel.EditChannelModules;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Model.Data;

[JsonObject(MemberSerialization.OptIn)]
public sealed class AnalyticsChannel : NotifyObject
{
    /// <summary>
    /// Channels built without a processor type fall back to None. CreateChannelsData sets it
    /// explicitly from the server architecture.
    /// </summary>
    private TelreRex.Analytics.SDK.ProcessorSourceType _processorType = ProcessorSourceType.None;

    private int _index;
    private bool _isEnabled;
    /// <summary>
    /// null! only quiets the nullable checker: these reference fields stay null until an object
    /// initializer, deserialization or AnalyticsServer.UpdateChannelData assigns them, so code
    /// reading them must still allow for null.
    /// </summary>
    private string _name = null!;
    private Guid[] _channelsGroupsIds = null!;
    private string _source = null!;
    private string _virtualTestId = null!;
    private RectangleF _virtualTestDest;

    private AnalyticsSettings _analytics = null!;
    private ChannelAutomationSettings _channelAutomationSettings = null!;
    private PostProcessingSettings _postProcessingSettings = null!;
    private ReactionOnPinStateSettings _reactionOnPinState = null!;

    private WorkingStatusInfo _status = null!;
    
    
    /// <summary>
    /// Snapshot JSON written by CreateChannelOriginal; since it has no JsonProperty, a snapshot
    /// never contains an earlier snapshot.
    /// </summary>
    public string? OriginalState { get; set; }
    
    [JsonProperty]
    public int Index
    {
        get => _index;
        set => RaisePropertyChanged(ref _index, value);
    }

    [JsonProperty]
    public bool IsEnabled
    {
        get => _isEnabled;
        set => RaisePropertyChanged(ref _isEnabled, value);
    }

    [JsonProperty]
    public string Name
    {
        get => _name;
        set => RaisePropertyChanged(ref _name, value);
    }

    [JsonProperty]
    public Guid[] ChannelsGroupsIds
    {
        get => _channelsGroupsIds;
        set => RaisePropertyChanged(ref _channelsGroupsIds, value);
    }
    
    [JsonProperty]
    public string Source
    {
        get => _source;
        set => RaisePropertyChanged(ref _source, value);
    }
    
    [JsonProperty]
    public TelreRex.Analytics.SDK.ProcessorSourceType ProcessorType
    {
        get => _processorType;
        set => RaisePropertyChanged(ref _processorType, value);
    }
    
    [JsonProperty]
    public string VirtualTestId
    {
        get => _virtualTestId;
        set => RaisePropertyChanged(ref _virtualTestId, value);
    }
    
    [JsonProperty]
    public RectangleF VirtualTestDest
    {
        get => _virtualTestDest;
        set => RaisePropertyChanged(ref _virtualTestDest, value);
    }

    [JsonProperty]
    public AnalyticsSettings Analytics
    {
        get => _analytics;
        set => RaisePropertyChanged(ref _analytics, value);
    }

    [JsonProperty]
    public ChannelAutomationSettings ChannelAutomationSettings
    {
        get => _channelAutomationSettings;
        set => RaisePropertyChanged(ref _channelAutomationSettings, value);
    }

    [JsonProperty]
    public PostProcessingSettings PostProcessingSettings
    {
        get => _postProcessingSettings;
        set => RaisePropertyChanged(ref _postProcessingSettings, value);
    }

    [JsonProperty]
    public ReactionOnPinStateSettings ReactionOnPinState
    {
        get => _reactionOnPinState;
        set => RaisePropertyChanged(ref _reactionOnPinState, value);
    }

    /// <summary>
    /// Starts as an empty instance, and unlike the other settings its setter raises no change
    /// notification.
    /// </summary>
    [JsonProperty]
    public ExternalSourceSettings? ExternalSourceSettings { get; set; } = new();

    [JsonProperty]
    public WorkingStatusInfo? Status
    {
        get => _status;
        set => RaisePropertyChanged(ref _status, value);
    }

    /// <summary>
    /// Must run before GetChannelOriginal; AnalyticsServer.UpdateChannelData calls it after loading
    /// settings and status, so the snapshot reflects the channel as loaded.
    /// </summary>
    public void CreateChannelOriginal() => OriginalState = SerializeService.Serialize(this);
    
    /// <summary>
    /// Returns a new deserialized object, not this instance; without a prior CreateChannelOriginal,
    /// OriginalState is null and the null-forgiving operator only hides that from the compiler.
    /// </summary>
    public AnalyticsChannel GetChannelOriginal()
    {
        return SerializeService.Deserialize<AnalyticsChannel>(OriginalState!);
    }
    
    /// <summary>
    /// Uses the same serializer as CreateChannelOriginal, so the result is in the same form as
    /// OriginalState and the two strings can be compared.
    /// </summary>
    public string GetChannelCurrentSerialized() => SerializeService.Serialize(this);

    /// <summary>
    /// Missing parts are handled per section: a null Analytics still yields an empty SDK
    /// AnalyticsSettings on the channel, while Automation and PostProcessing are not assigned when
    /// their source is missing. Any enum value without a switch arm throws
    /// ArgumentOutOfRangeException, so a new member in a GUI enum needs a matching arm here.
    /// </summary>
    public Channel ConstructSdkChannel()
    {
        // A null or empty VirtualTestId means no virtual test; otherwise the id and destination
        // rectangle travel together in one config.
        var virtualTest = string.IsNullOrEmpty(VirtualTestId)
            ? null
            : new VirtualTestConfig(VirtualTestId, VirtualTestDest);
        var channel = new Channel(Name, Source, IsEnabled, virtualTest, ChannelsGroupsIds, 
            null, null, null, null, ProcessorType);
        
        var analytics = new TelreRex.Analytics.SDK.AnalyticsSettings();
        if (Analytics != null)
        {
            if (Analytics.Scene != null)
            {
                var sceneType = Analytics.Scene.SceneType;
                // The SDK scene is created with its type first, so the later assignments to
                // SceneMotion, SceneSpeed and Camera have an object to write into.
                analytics.Scene = new TelreRex.Analytics.SDK.SceneSettings
                {
                    SceneType = sceneType switch
                    {
                        SceneType.Indoor => TelreRex.Analytics.SDK.SceneType.Indoor,
                        SceneType.Outdoor => TelreRex.Analytics.SDK.SceneType.Outdoor,
                        _ => throw new ArgumentOutOfRangeException()
                    }
                };

                var sceneMotion = Analytics.Scene.SceneMotion;
                analytics.Scene.SceneMotion = sceneMotion switch
                {
                    SceneMotion.Auto => TelreRex.Analytics.SDK.SceneMotion.Auto,
                    SceneMotion.SingleObjects => TelreRex.Analytics.SDK.SceneMotion.SingleObjects,
                    SceneMotion.SeveralObjects => TelreRex.Analytics.SDK.SceneMotion.SeveralObjects,
                    SceneMotion.MultipleObjects => TelreRex.Analytics.SDK.SceneMotion.MultipleObjects,
                    _ => throw new ArgumentOutOfRangeException()
                };

                analytics.Scene.SceneSpeed = Convert(Analytics.Scene.SceneSpeed);
                
                var camera = Analytics.Scene.Camera;
                if (camera != null)
                {
                    var height = camera.InstallationHeight;
                    
                    // Created with height and view first; field of view and move mode are then set
                    // on the same object, all only when the GUI scene has a camera.
                    analytics.Scene.Camera = new TelreRex.Analytics.SDK.CameraSettings
                    {
                        InstallationHeight = height,
                        CameraView = camera.CameraViewAngle switch
                        {
                            CameraView.Angle => TelreRex.Analytics.SDK.CameraView.Angle,
                            CameraView.Horizontal => TelreRex.Analytics.SDK.CameraView.Horizontal,
                            CameraView.Overhead => TelreRex.Analytics.SDK.CameraView.Overhead,
                            _ => throw new ArgumentOutOfRangeException()
                        }
                    };
                    
                    analytics.Scene.Camera.FieldOfView = camera.ViewAngleRelativeToScene switch
                    {
                        CameraFieldOfView.Normal => TelreRex.Analytics.SDK.CameraFieldOfView.Normal,
                        CameraFieldOfView.WideAngle => TelreRex.Analytics.SDK.CameraFieldOfView.WideAngle,
                        CameraFieldOfView.FishEye => TelreRex.Analytics.SDK.CameraFieldOfView.FishEye,
                        _ => throw new ArgumentOutOfRangeException()
                    };

                    analytics.Scene.Camera.CameraMoveMode = camera.CameraMoveMode switch
                    {
                        CameraMoveMode.Static => TelreRex.Analytics.SDK.CameraMoveMode.Static,
                        CameraMoveMode.PTZ => TelreRex.Analytics.SDK.CameraMoveMode.PTZ,
                        CameraMoveMode.Zoom => TelreRex.Analytics.SDK.CameraMoveMode.Zoom,
                        _ => throw new ArgumentOutOfRangeException()
                    };
                    
                    // Perspective is optional; when the GUI camera has none, the SDK camera's
                    // Perspective is left unset here.
                    if (camera.Perspective is not null)
                        analytics.Scene.Camera.Perspective = new TelreRex.Analytics.SDK.CameraPerspective
                        {
                            P0 = camera.Perspective.P0,
                            P1 = camera.Perspective.P1,
                            P2 = camera.Perspective.P2,
                            P3 = camera.Perspective.P3,
                            Height = camera.Perspective.Height,
                            Width = camera.Perspective.Width
                        };
                }                
                
                
                // This check sits inside the Scene block, so analyse options are copied only when
                // Scene is also non-null.
                if (Analytics.Analyse != null)
                {
                    // Shadows, Lights, ClassRegion, Processor and Equalize go through the Convert
                    // overloads below, chosen by parameter type; the booleans, numbers and
                    // ProcessorId are copied directly.
                    analytics.Analyse = new TelreRex.Analytics.SDK.AnalyseOptions
                    {
                        FrameNumber = Analytics.Analyse.FrameNumber,
                        SceneChangeAnalysis = Analytics.Analyse.SceneChangeAnalysis,
                        FrameRate = Analytics.Analyse.AnalysisFrameRate switch
                        {
                            AnalysisFrameRate.Auto => TelreRex.Analytics.SDK.AnalysisFrameRate.Auto,
                            AnalysisFrameRate.CameraRate => TelreRex.Analytics.SDK.AnalysisFrameRate.CameraRate,
                            AnalysisFrameRate.UseFps => TelreRex.Analytics.SDK.AnalysisFrameRate.UseFps,
                            _ => throw new ArgumentOutOfRangeException()
                        },
                        Shadows = Convert(Analytics.Analyse.Shadows),
                        Lights = Convert(Analytics.Analyse.Lights),
                        ClassRegion = Convert(Analytics.Analyse.ClassRegion),
                        Processor = Convert(Analytics.Analyse.Processor),
                        ProcessorId = Analytics.Analyse.ProcessorId,
                        Equalize = Convert(Analytics.Analyse.Equalize),
                        DynamicMode = Analytics.Analyse.DynamicMode,
                        NeuroTracking = Analytics.Analyse.NeuroTracking,
                        NeuroTracking3D = Analytics.Analyse.NeuroTracking3D,
                        SkeletonTracking = Analytics.Analyse.SkeletonTracking,
                    };
                    // Unlike the other mappings, an unknown frame scale does not throw: the
                    // default arm keeps the value the new AnalyseOptions already holds.
                    analytics.Analyse.FrameScale = Analytics.Analyse.AnalysisFrameScale switch {
                        AnalysisFrameScale.Optimal => TelreRex.Analytics.SDK.AnalysisFrameScale.Optimal,
                        AnalysisFrameScale.VeryLow => TelreRex.Analytics.SDK.AnalysisFrameScale.VeryLow,
                        AnalysisFrameScale.Low => TelreRex.Analytics.SDK.AnalysisFrameScale.Low,
                        AnalysisFrameScale.Normal => TelreRex.Analytics.SDK.AnalysisFrameScale.Normal,
                        AnalysisFrameScale.High => TelreRex.Analytics.SDK.AnalysisFrameScale.High,
                        AnalysisFrameScale.VeryHigh => TelreRex.Analytics.SDK.AnalysisFrameScale.VeryHigh,
                        AnalysisFrameScale.Original => TelreRex.Analytics.SDK.AnalysisFrameScale.Original,
                        _ => analytics.Analyse.FrameScale
                    };
                }
            }
            // General is optional. The SDK packs the edited mask for the wire itself.
            if (Analytics.General != null)
            {
                // Only the process mask is copied; no other GeneralSettings member is set here.
                analytics.General = new TelreRex.Analytics.SDK.GeneralSettings
                {
                    ProcessMask = Analytics.General.ProcessMask
                };
            }
                
            // Takes the dictionary values in enumeration order and drops the detector-type keys; a
            // null dictionary gives an empty array rather than null.
            var detectors = Analytics.Detectors?
                .Select(detector => detector.Value)
                .ToArray() ?? [];
            analytics.Detectors = detectors;            
        }
        channel.Analytics = analytics;

        if (ChannelAutomationSettings != null)
        {
            channel.Automation = ChannelAutomationSettings.Convert();
        }
        
        // A reaction that is present but disabled is sent as null, the same as an absent one.
        channel.ReactionOnPinState = ReactionOnPinState is { IsEnabled: true } ? ReactionOnPinState.Convert() : null;
        // Assigned as is, with no conversion, and may be null.
        channel.ExternalSourceSettings = ExternalSourceSettings;

        // Converted only when Parking or RepeatedPassage is set; with both null nothing is
        // assigned, even if the settings object exists.
        if (PostProcessingSettings != null &&
            (PostProcessingSettings.Parking != null || PostProcessingSettings.RepeatedPassage != null))
        {
            channel.PostProcessing = PostProcessingSettings.Convert();
        }
            
        return channel;
    }

    /// <summary>
    /// Maps by member name to the SDK enum. Each overload below does the same for one enum type and
    /// throws for any value without an arm; the static overloads also report the offending value.
    /// </summary>
    private TelreRex.Analytics.SDK.SceneSpeed Convert(SceneSpeed sceneSpeed) => sceneSpeed switch
    {
        SceneSpeed.Default => TelreRex.Analytics.SDK.SceneSpeed.Default,
        SceneSpeed.Verylow => TelreRex.Analytics.SDK.SceneSpeed.Verylow,
        SceneSpeed.Low => TelreRex.Analytics.SDK.SceneSpeed.Low,
        SceneSpeed.Normal => TelreRex.Analytics.SDK.SceneSpeed.Normal,
        SceneSpeed.High => TelreRex.Analytics.SDK.SceneSpeed.High,
        SceneSpeed.Veryhigh => TelreRex.Analytics.SDK.SceneSpeed.Veryhigh,
        _ => throw new ArgumentOutOfRangeException()
    };

    private static TelreRex.Analytics.SDK.ShadowAnalyseType Convert(ShadowAnalyseType value) => value switch
    {
        ShadowAnalyseType.Default => TelreRex.Analytics.SDK.ShadowAnalyseType.Default,
        ShadowAnalyseType.Remove => TelreRex.Analytics.SDK.ShadowAnalyseType.Remove,
        ShadowAnalyseType.DoNotRemove => TelreRex.Analytics.SDK.ShadowAnalyseType.DoNotRemove,
        _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
    };
    
    private static TelreRex.Analytics.SDK.LightsAnalyseType Convert(LightsAnalyseType value) => value switch
    {
        LightsAnalyseType.Default => TelreRex.Analytics.SDK.LightsAnalyseType.Default,
        LightsAnalyseType.Remove => TelreRex.Analytics.SDK.LightsAnalyseType.Remove,
        LightsAnalyseType.DoNotRemove => TelreRex.Analytics.SDK.LightsAnalyseType.DoNotRemove,
        _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
    };
    
    private static TelreRex.Analytics.SDK.RegionAnalyseType Convert(RegionAnalyseType value) => value switch
    {
        RegionAnalyseType.Default => TelreRex.Analytics.SDK.RegionAnalyseType.Default,
        RegionAnalyseType.Motion => TelreRex.Analytics.SDK.RegionAnalyseType.Motion,
        RegionAnalyseType.Tracked => TelreRex.Analytics.SDK.RegionAnalyseType.Tracked,
        RegionAnalyseType.FullFrame => TelreRex.Analytics.SDK.RegionAnalyseType.FullFrame,
        RegionAnalyseType.OrigFrame => TelreRex.Analytics.SDK.RegionAnalyseType.OrigFrame,
        RegionAnalyseType.FullFrameOnMotion => TelreRex.Analytics.SDK.RegionAnalyseType.FullFrameOnMotion,
        RegionAnalyseType.OrigFrameOnMotion => TelreRex.Analytics.SDK.RegionAnalyseType.OrigFrameOnMotion,
        _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
    };

    /// <summary>
    /// Only CPU and GPUCUDA have arms; any other processor value throws.
    /// </summary>
    private static TelreRex.Analytics.SDK.ProcessorType Convert(ProcessorType value) => value switch
    {
        ConfigGUI.Model.Data.ProcessorType.CPU => TelreRex.Analytics.SDK.ProcessorType.CPU,
        ConfigGUI.Model.Data.ProcessorType.GPUCUDA => TelreRex.Analytics.SDK.ProcessorType.GPUCUDA,
        _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
    };
    
    private static TelreRex.Analytics.SDK.EqualizeHistogram Convert(EqualizeHistogram value) => value switch
    {
        EqualizeHistogram.Default => TelreRex.Analytics.SDK.EqualizeHistogram.Default,
        EqualizeHistogram.On => TelreRex.Analytics.SDK.EqualizeHistogram.On,
        EqualizeHistogram.Off => TelreRex.Analytics.SDK.EqualizeHistogram.Off,
        _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
    };

    public static string ReplacePassword(string uri, string newPassword)
    {
        // Text that cannot be parsed as an absolute URI makes the Uri constructor throw
        // UriFormatException before any rewriting.
        var uriObj = new Uri(uri);
        var userInfo = uriObj.UserInfo;
        if (string.IsNullOrEmpty(userInfo))
            return uri;
        // With no ':', the start moves to the end of the user info, making the old password empty,
        // so the insert simply appends; "user" becomes "user:new".
        var passwordStartIndex = userInfo.IndexOf(':');
        if (passwordStartIndex < 0)
            passwordStartIndex = userInfo.Length;
        var passwordLength = userInfo.Length - passwordStartIndex;
        // oldPassword includes the leading ':', so the removal below takes the separator too and
        // the insert puts it back.
        var oldPassword = userInfo.Substring(passwordStartIndex, passwordLength);
        // Only the user info section of the URI text is rewritten.
        var userInfoStart = uri.IndexOf(userInfo + "@", StringComparison.Ordinal);
        // A miss means the text Uri reports as user info does not appear verbatim before '@' in
        // the input; the URI is then returned as is.
        if (userInfoStart < 0)
            return uri;
        // Remove then Insert at the same offset: the old ':password' span goes, ':' plus the new
        // password takes its place, and the text before and after is kept.
        return uri.Remove(userInfoStart + passwordStartIndex, oldPassword.Length)
            .Insert(userInfoStart + passwordStartIndex, ':' + newPassword);
    }
}
