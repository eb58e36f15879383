/*
 * VideoOptionsSection is the serialized shape of ten video option values, and
 * UserProfileVideoOptions is the live, change-notifying copy bound to user settings storage. The
 * live object copies every stored value into its properties in the constructor. It subscribes to
 * BeforeSave to write a fresh section back, and on Dispose it unsubscribes and saves one final
 * time. Both directions list the members by hand, so a new option needs a property in both classes
 * and a line in both the constructor and Save.
 */
using System;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

[DataContract(Namespace = "")]
[Enterprise]
internal class VideoOptionsSection : IVideoOptions
{
    /// <summary>
    /// EmitDefaultValue refers to the type default, not the initializer: PreserveAspectRatio is
    /// omitted when false, while members marked true are always written.
    /// </summary>
    [DataMember(Name = "PreserveAspectRatio", EmitDefaultValue = false)]
    public bool PreserveAspectRatio { get; set; } = true;

    [DataMember(Name = "IsUsingDeeperColor", EmitDefaultValue = true)]
    public bool IsUsingDeeperColor { get; set; } = true;

    [DataMember(Name = "IsShowMotionDetection", EmitDefaultValue = true)]
    public bool IsShowMotionDetection { get; set; } = true;

    [DataMember(Name = "IsShowRecState", EmitDefaultValue = false)]
    public bool IsShowRecState { get; set; }

    [DataMember(Name = "IsFadeArchiveFrames", EmitDefaultValue = true)]
    public bool IsFadeArchiveFrames { get; set; } = true;

    [DataMember(Name = "BreakConnectionInSuspend", EmitDefaultValue = true)]
    public bool BreakConnectionInSuspend { get; set; } = true;

    /// <summary>
    /// Null means no threshold is set; with EmitDefaultValue false a null value is not written.
    /// </summary>
    [DataMember(Name = "SubstreamThreshold", EmitDefaultValue = false)]
    public int? SubstreamThreshold { get; set; }

    [DataMember(Name = "LowQualityPreprocessing", EmitDefaultValue = false)]
    public bool LowQualityPreprocessing { get; set; }

    [DataMember(Name = "LowQualityPostprocessing", EmitDefaultValue = false)]
    public bool LowQualityPostprocessing { get; set; }

    [DataMember(Name = "RotateVideo", EmitDefaultValue = false)]
    public bool RotateVideo { get; set; }
}

public class UserProfileVideoOptions : NotifyObject, IVideoOptions, IDisposable
{
    const string SectionName = "VideoOptions";

    public UserProfileVideoOptions(IUserSettingsStorage storage)
    {
        Storage = storage ?? throw new ArgumentNullException(nameof(storage));

        var options = Deserialize();
        // Each assignment goes through SetProperty. The object is still being constructed, so no
        // outside listener can have subscribed to these notifications yet.
        IsUsingDeeperColor = options.IsUsingDeeperColor;
        PreserveAspectRatio = options.PreserveAspectRatio;
        IsShowMotionDetection = options.IsShowMotionDetection;
        IsShowRecState = options.IsShowRecState;
        BreakConnectionInSuspend = options.BreakConnectionInSuspend;
        IsFadeArchiveFrames = options.IsFadeArchiveFrames;
        SubstreamThreshold = options.SubstreamThreshold;
        LowQualityPreprocessing = options.LowQualityPreprocessing;
        LowQualityPostprocessing = options.LowQualityPostprocessing;
        RotateVideo = options.RotateVideo;

        // Attached after loading, so a save cannot write the field defaults over the stored
        // values.
        Storage.BeforeSave += Settings_BeforeSave;
    }

    IUserSettingsStorage Storage { get; }

    /// <summary>
    /// These defaults mirror the section's initializers and are all overwritten by the constructor.
    /// </summary>
    bool _preserveAspectRatio = true;
    bool _isUsingDeeperColor = true;
    bool _isShowMotionDetection = true;

    bool _isShowRecState = false;
    bool _isFadeArchiveFrames = true;
    bool _breakConnectionInSuspend = true;

    int? _substreamThreshold = null;

    IVideoOptions Deserialize()
    {
        return Storage.Deserialize(SectionName, () => new VideoOptionsSection());
    }

    void Settings_BeforeSave(object? sender, EventArgs args)
    {
        Save();
    }

    void Save()
    {
        // A new section object is filled on every save, so the stored data is a snapshot of the
        // current properties.
        var videoOptions = new VideoOptionsSection()
        {
            IsUsingDeeperColor = IsUsingDeeperColor,
            PreserveAspectRatio = PreserveAspectRatio,
            IsShowMotionDetection = IsShowMotionDetection,
            IsShowRecState = IsShowRecState,
            IsFadeArchiveFrames = IsFadeArchiveFrames,
            BreakConnectionInSuspend = BreakConnectionInSuspend,
            SubstreamThreshold = SubstreamThreshold,
            LowQualityPreprocessing = LowQualityPreprocessing,
            LowQualityPostprocessing = LowQualityPostprocessing,
            RotateVideo = RotateVideo,
        };

        Storage.Serialize(videoOptions, SectionName);
    }

     public bool PreserveAspectRatio
    {
        get => _preserveAspectRatio;
        set => SetProperty(ref _preserveAspectRatio, value);
    }

    public bool IsUsingDeeperColor
    {
        get => _isUsingDeeperColor;
        set => SetProperty(ref _isUsingDeeperColor, value);
    }

    public bool IsShowMotionDetection
    {
        get => _isShowMotionDetection;
        set => SetProperty(ref _isShowMotionDetection, value);
    }

    public bool IsShowRecState
    {
        get => _isShowRecState;
        set => SetProperty(ref _isShowRecState, value);
    }

    public bool IsFadeArchiveFrames
    {
        get => _isFadeArchiveFrames;
        set => SetProperty(ref _isFadeArchiveFrames, value);
    }
    
    public bool BreakConnectionInSuspend
    {
        get => _breakConnectionInSuspend;
        set => SetProperty(ref _breakConnectionInSuspend, value);
    }

    public int? SubstreamThreshold
    {
        get => _substreamThreshold;
        set => SetProperty(ref _substreamThreshold, value);
    }

    public bool LowQualityPreprocessing
    {
        get => _lowQualityPreprocessing;
        set => SetProperty(ref _lowQualityPreprocessing, value);
    }

    public bool LowQualityPostprocessing
    {
        get => _lowQualityPostprocessing;
        set => SetProperty(ref _lowQualityPostprocessing, value);
    }

    public bool RotateVideo
    {
        get => _rotateVideo;
        set => SetProperty(ref _rotateVideo, value);
    }

    public void Dispose()
    {
        Storage.BeforeSave -= Settings_BeforeSave;
        // Saved after unsubscribing, so the last values are written once more even if storage
        // raises no further BeforeSave.
        Save();
    }

    /// <summary>
    /// These three default to false, as in the section.
    /// </summary>
    bool _lowQualityPreprocessing;
    bool _lowQualityPostprocessing;
    bool _rotateVideo;
}
