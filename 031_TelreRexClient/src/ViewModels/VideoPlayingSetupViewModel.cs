/*
 * Exposes video playback and title display options for editing through Catel's model mapping. The
 * two options objects are marked as models, and ViewModelToModel ties each public property to the
 * property of the same name on one of them. Catel copies values between each mapped property and
 * its model property, so the view binds to this view model while the settings live in the options
 * objects. The constructor rejects null options.
 */
using System;
using Catel.MVVM;
using TelreRex.Client.Models;

namespace TelreRex.Client.ViewModels;

/// <inheritdoc />
public sealed class VideoPlayingSetupViewModel : ViewModelBase
{
    /// <inheritdoc />
    public VideoPlayingSetupViewModel(IVideoOptions videoOptions, ITitleOptions titleOptions)
    {
        VideoOptions = videoOptions ?? throw new ArgumentNullException(nameof(videoOptions));
        TitleOptions = titleOptions ?? throw new ArgumentNullException(nameof(titleOptions));
    }

    /// <summary>
    /// SupportIEditableObject = false means Catel does not call BeginEdit, CancelEdit or EndEdit on
    /// the options object, so no edit session wraps the changes.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    private IVideoOptions VideoOptions { get; set; }

    [ViewModelToModel(nameof(VideoOptions), nameof(IVideoOptions.PreserveAspectRatio))]
    public bool PreserveAspectRatio { get; set; }

    [ViewModelToModel(nameof(VideoOptions), nameof(IVideoOptions.IsUsingDeeperColor))]
    public bool IsUsingDeeperColor { get; set; }

    [ViewModelToModel(nameof(VideoOptions), nameof(IVideoOptions.IsShowMotionDetection))]
    public bool IsShowMotionDetection { get; set; }

    [ViewModelToModel(nameof(VideoOptions), nameof(IVideoOptions.IsShowRecState))]
    public bool IsShowRecState { get; set; }

    [ViewModelToModel(nameof(VideoOptions), nameof(IVideoOptions.IsFadeArchiveFrames))]
    public bool IsFadeArchiveFrames { get; set; }

    [ViewModelToModel(nameof(VideoOptions), nameof(IVideoOptions.BreakConnectionInSuspend))]
    public bool BreakConnectionInSuspend { get; set; }

    /// <summary>
    /// The property is nullable, so a null threshold on the model maps through unchanged.
    /// </summary>
    [ViewModelToModel(nameof(VideoOptions), nameof(IVideoOptions.SubstreamThreshold))]
    public Int32? SubstreamThreshold { get; set; }

    [ViewModelToModel(nameof(VideoOptions), nameof(IVideoOptions.LowQualityPreprocessing))]
    public Boolean LowQualityPreprocessing { get; set; }

    [ViewModelToModel(nameof(VideoOptions), nameof(IVideoOptions.LowQualityPostprocessing))]
    public Boolean LowQualityPostprocessing { get; set; }

    [ViewModelToModel(nameof(VideoOptions), nameof(IVideoOptions.RotateVideo))]
    public Boolean RotateVideo { get; set; }


    /// <summary>
    /// Title options use the same mapping without an edit session, and the RT and AR properties
    /// below map to them.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    private ITitleOptions TitleOptions { get; set; }

    [ViewModelToModel(nameof(TitleOptions), nameof(ITitleOptions.RTVisibleTime))]
    public bool RTVisibleTime { get; set; }

    [ViewModelToModel(nameof(TitleOptions), nameof(ITitleOptions.RTVisibleDate))]
    public bool RTVisibleDate { get; set; }

    [ViewModelToModel(nameof(TitleOptions), nameof(ITitleOptions.RTVisibleChannel))]
    public bool RTVisibleChannel { get; set; }

    [ViewModelToModel(nameof(TitleOptions), nameof(ITitleOptions.ARVisibleChannel))]
    public bool ARVisibleChannel { get; set; }

    [ViewModelToModel(nameof(TitleOptions), nameof(ITitleOptions.ARVisibleDate))]
    public bool ARVisibleDate { get; set; }

    [ViewModelToModel(nameof(TitleOptions), nameof(ITitleOptions.ARVisibleTime))]
    public bool ARVisibleTime { get; set; }
}
