/*
 * Binds the editable settings of a 3D volume detector to the UI and writes edits back into the
 * detector settings held in the channel's analytics. OnParameterInitialized reads the detector
 * into unit-aware child view models. It attaches handlers that push each child's Millimeters
 * change straight into the matching detector field. Six optional limits (min and max of total
 * volume, total area and height) each pair with an IsEdit flag. Turning a flag off drops the child
 * and nulls the detector bound, and turning it on creates a zero-valued child. InternalApply
 * rewrites every field at once from the current view-model state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel;

public sealed class AnalyticsModuleVolumeDetector3DViewModel : ObjectedAnalyticsModuleBase<View.EditChannelModules.Module.AnalyticsModuleVolumeDetector3D>
{
    /// <summary>
    /// Depth and height bounds are assigned only by InitializeVolumes, so until
    /// OnParameterInitialized runs these non-nullable fields still hold null.
    /// </summary>
    private DistanceUnitViewModel _minHeight;
    private DistanceUnitViewModel _maxHeight;
    private DistanceUnitViewModel _minDepth;
    private DistanceUnitViewModel _maxDepth;
    /// <summary>
    /// Optional limits: null means the bound is off, and each one pairs with one of the IsEdit
    /// flags below.
    /// </summary>
    private VolumeUnitViewModel? _minLimitVolume;
    private VolumeUnitViewModel? _maxLimitVolume;
    private AreaUnitViewModel? _minLimitArea;
    private DistanceUnitViewModel? _minHeightLimit;
    private DistanceUnitViewModel? _maxHeightLimit;
    private AreaUnitViewModel? _maxLimitArea;
    /// <summary>
    /// ReactionTime is the UI-side value that ReactionTimeHelper converts to seconds;
    /// ReactionTimeSeconds is what reaches the detector as a TimeSpan.
    /// </summary>
    private double _reactionTime;
    private float _reactionTimeSeconds;
    /// <summary>
    /// Whether each optional limit is on; InitializeVolumes sets these fields from whether the
    /// matching child exists.
    /// </summary>
    private bool _isEditMaxLimitVolume;
    private bool _isEditMinLimitVolume;
    private bool _isEditMaxLimitArea;
    private bool _isEditMinLimitArea;
    private bool _isEditMinHeightLimit;
    private bool _isEditMaxHeightLimit;

    /// <summary>
    /// Looked up again on each access: takes the first detector keyed Volume3d and casts it. First
    /// throws InvalidOperationException if there is none, and the cast throws InvalidCastException
    /// if the value is another settings type.
    /// </summary>
    public override VolumeDetectorSettings3D Detector => (VolumeDetectorSettings3D)ChannelInfo.AnalyticsChannel.Analytics.Detectors.First(d => d.Key == AnalyticsDetectorType.Volume3d).Value;

    public DistanceUnitViewModel MinHeight
    {
        get => _minHeight;
        set => this.RaisePropertyChanged(ref _minHeight, value, nameof(MinHeight));
    }

    public DistanceUnitViewModel MaxHeight
    {
        get => _maxHeight;
        set => this.RaisePropertyChanged(ref _maxHeight, value, nameof(MaxHeight));
    }

    public DistanceUnitViewModel MinDepth
    {
        get => _minDepth;
        set => this.RaisePropertyChanged(ref _minDepth, value, nameof(MinDepth));
    }

    public DistanceUnitViewModel MaxDepth
    {
        get => _maxDepth;
        set => this.RaisePropertyChanged(ref _maxDepth, value, nameof(MaxDepth));
    }

    public VolumeUnitViewModel? MinLimitVolume
    {
        get => _minLimitVolume;
        set => this.RaisePropertyChanged(ref _minLimitVolume, value, nameof(MinLimitVolume));
    }

    public VolumeUnitViewModel? MaxLimitVolume
    {
        get => _maxLimitVolume;
        set => this.RaisePropertyChanged(ref _maxLimitVolume, value, nameof(MaxLimitVolume));
    }

    public AreaUnitViewModel? MinLimitArea
    {
        get => _minLimitArea;
        set => this.RaisePropertyChanged(ref _minLimitArea, value, nameof(MinLimitArea));
    }

    public DistanceUnitViewModel? MinHeightLimit
    {
        get => _minHeightLimit;
        set => this.RaisePropertyChanged(ref _minHeightLimit, value, nameof(MinHeightLimit));
    }

    public DistanceUnitViewModel? MaxHeightLimit
    {
        get => _maxHeightLimit;
        set => this.RaisePropertyChanged(ref _maxHeightLimit, value, nameof(MaxHeightLimit));
    }

    public AreaUnitViewModel? MaxLimitArea
    {
        get => _maxLimitArea;
        set => this.RaisePropertyChanged(ref _maxLimitArea, value, nameof(MaxLimitArea));
    }

    public double ReactionTime
    {
        get => _reactionTime;
        set => this.RaisePropertyChanged(ref _reactionTime, value, nameof(ReactionTime));
    }

    public float ReactionTimeSeconds
    {
        get => _reactionTimeSeconds;
        set => this.RaisePropertyChanged(ref _reactionTimeSeconds, value, nameof(ReactionTimeSeconds));
    }

    public bool IsEditMaxLimitVolume
    {
        get => _isEditMaxLimitVolume;
        set
        {
            // The child is swapped only when RaisePropertyChanged reports a change, so assigning
            // the current value keeps the existing limit. A new child starts at 0 and gets no
            // PropertyChanged handler, so its edits reach the detector only through InternalApply.
            if (this.RaisePropertyChanged(ref _isEditMaxLimitVolume, value, nameof(IsEditMaxLimitVolume)))
                if (!_isEditMaxLimitVolume) MaxLimitVolume = null; else MaxLimitVolume = new VolumeUnitViewModel(0);
        }
    }

    public bool IsEditMinLimitVolume
    {
        get => _isEditMinLimitVolume;
        set
        {
            if (this.RaisePropertyChanged(ref _isEditMinLimitVolume, value, nameof(IsEditMinLimitVolume)))
                if (!_isEditMinLimitVolume) MinLimitVolume = null; else MinLimitVolume = new VolumeUnitViewModel(0);
        }
    }

    public bool IsEditMaxLimitArea
    {
        get => _isEditMaxLimitArea;
        set
        {
            // Same pattern for area: off sets the child to null, on creates a zero-area child in
            // the default unit.
            if (this.RaisePropertyChanged(ref _isEditMaxLimitArea, value, nameof(IsEditMaxLimitArea)))
                if (!_isEditMaxLimitArea) MaxLimitArea = null; else MaxLimitArea = new AreaUnitViewModel(0);
        }
    }

    public bool IsEditMinLimitArea
    {
        get => _isEditMinLimitArea;
        set
        {
            if (this.RaisePropertyChanged(ref _isEditMinLimitArea, value, nameof(IsEditMinLimitArea)))
                if (!_isEditMinLimitArea) MinLimitArea = null; else MinLimitArea = new AreaUnitViewModel(0);
        }
    }

    public bool IsEditMinHeightLimit
    {
        get => _isEditMinHeightLimit;
        set
        {
            // Height limits follow the same pattern but use DistanceUnitViewModel.
            if (this.RaisePropertyChanged(ref _isEditMinHeightLimit, value, nameof(IsEditMinHeightLimit)))
                if (!_isEditMinHeightLimit) MinHeightLimit = null; else MinHeightLimit = new DistanceUnitViewModel(0);
        }
    }

    public bool IsEditMaxHeightLimit
    {
        get => _isEditMaxHeightLimit;
        set
        {
            if (this.RaisePropertyChanged(ref _isEditMaxHeightLimit, value, nameof(IsEditMaxHeightLimit)))
                if (!_isEditMaxHeightLimit) MaxHeightLimit = null; else MaxHeightLimit = new DistanceUnitViewModel(0);
        }
    }

    /// <summary>
    /// Mirrors flag and reaction-time changes into the detector at once. Turning a limit off here
    /// sets its bound to null, while InternalApply writes -1 for the same state; InitializeVolumes
    /// treats null and negatives alike as off.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(IsEditMinHeightLimit):
                if (!IsEditMinHeightLimit) Detector.HeightLimit.Min = null;
                break;
            case nameof(IsEditMaxHeightLimit):
                if (!IsEditMaxHeightLimit) Detector.HeightLimit.Max = null;
                break;
            case nameof(IsEditMinLimitVolume):
                if (!IsEditMinLimitVolume) Detector.TotalVolume.Min = null;
                break;
            case nameof(IsEditMaxLimitVolume):
                if (!IsEditMaxLimitVolume) Detector.TotalVolume.Max = null;
                break;
            case nameof(IsEditMinLimitArea):
                if (!IsEditMinLimitArea) Detector.TotalArea.Min = null;
                break;
            case nameof(IsEditMaxLimitArea):
                if (!IsEditMaxLimitArea) Detector.TotalArea.Max = null;
                break;
            case nameof(ReactionTime):
                // ReactionTimeSeconds is set first so that the TimeSpan is built from the
                // converted value, not from the raw slider value.
                ReactionTimeSeconds = ReactionTimeHelper.GetReactionTimeSecond(ReactionTime);
                Detector.ReactionTime = TimeSpan.FromSeconds(ReactionTimeSeconds);
                break;
        }
    }

    /// <summary>
    /// Copies the size computed by the base class into the detector whenever the base asks for it.
    /// </summary>
    protected override void SetMinSize()
    {
        Detector.MinSize = GetMinSize();
    }

    protected override void SetMaxSize()
    {
        Detector.MaxSize = GetMaxSize();
    }

    /// <summary>
    /// The base initialization runs first, then reaction time, then the child view models, and last
    /// the size bounds passed to OnParameterObjectInitialized.
    /// </summary>
    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        // Writing the field rather than the property skips the ReactionTime case in
        // OnPropertyChanged, so loading does not write a converted value back into the detector.
        _reactionTime = ReactionTimeHelper.GetReactionTimeFloat(Detector.ReactionTime.TotalSeconds);
        ReactionTimeSeconds = (float)Detector.ReactionTime.TotalSeconds;
        InitializeVolumes();
        OnParameterObjectInitialized(Detector.MinSize, Detector.MaxSize);
    }

    /// <summary>
    /// Builds one child per bound from the detector and subscribes each to copy its Millimeters
    /// back on every change, so most edits take effect without waiting for InternalApply.
    /// </summary>
    private void InitializeVolumes()
    {
        _minDepth = new DistanceUnitViewModel(Detector.MinDepth);
        _minDepth.PropertyChanged += (sender, args) =>
        {
            if (args.PropertyName == nameof(DistanceUnitViewModel.Millimeters))
            {
                Detector.MinDepth = _minDepth.Millimeters;
            }
        };
        _maxDepth = new DistanceUnitViewModel(Detector.MaxDepth);
        _maxDepth.PropertyChanged += (sender, args) =>
        {
            if (args.PropertyName == nameof(DistanceUnitViewModel.Millimeters))
            {
                Detector.MaxDepth = _maxDepth.Millimeters;
            }
        };
        _minHeight = new DistanceUnitViewModel(Detector.MinHeight);
        _minHeight.PropertyChanged += (sender, args) =>
        {
            if (args.PropertyName == nameof(DistanceUnitViewModel.Millimeters))
            {
                Detector.MinHeight = _minHeight.Millimeters;
            }
        };
        _maxHeight = new DistanceUnitViewModel(Detector.MaxHeight);
        _maxHeight.PropertyChanged += (sender, args) =>
        {
            if (args.PropertyName == nameof(DistanceUnitViewModel.Millimeters))
            {
                Detector.MaxHeight = _maxHeight.Millimeters;
            }
        };
        // A missing or negative bound means off, matching the -1 that GetDataLimits writes.
        // Example: TotalArea.Min of -1 gives null, while 400 gives a child with Millimeters 400
        // shown as Mm2.
        _minLimitArea = Detector.TotalArea.Min is null or < 0 ? null : new AreaUnitViewModel(Detector.TotalArea.Min);
        if (_minLimitArea is not null)
        {
            _minLimitArea.PropertyChanged += (sender, args) =>
            {
                // Area and volume handlers compare against
                // nameof(DistanceUnitViewModel.Millimeters), which is simply the string
                // "Millimeters", so it matches their own property of that name.
                if (args.PropertyName == nameof(DistanceUnitViewModel.Millimeters))
                {
                    Detector.TotalArea.Min = _minLimitArea.Millimeters;
                }
            };
        }
        _maxLimitArea = Detector.TotalArea.Max is null or < 0 ? null : new AreaUnitViewModel(Detector.TotalArea.Max);
        if (_maxLimitArea is not null)
        {
            _maxLimitArea.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(DistanceUnitViewModel.Millimeters))
                {
                    Detector.TotalArea.Max = _maxLimitArea.Millimeters;
                }
            };
        }
        _minLimitVolume = Detector.TotalVolume.Min is null or < 0 ? null : new VolumeUnitViewModel(Detector.TotalVolume.Min);
        if (_minLimitVolume is not null)
        {
            _minLimitVolume.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(DistanceUnitViewModel.Millimeters))
                {
                    Detector.TotalVolume.Min = _minLimitVolume.Millimeters;
                }
            };
        }
        _maxLimitVolume = Detector.TotalVolume.Max is null or < 0 ? null : new VolumeUnitViewModel(Detector.TotalVolume.Max);
        if (_maxLimitVolume is not null)
        {
            _maxLimitVolume.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(DistanceUnitViewModel.Millimeters))
                {
                    Detector.TotalVolume.Max = _maxLimitVolume.Millimeters;
                }
            };
        }
        _minHeightLimit = Detector.HeightLimit.Min is null or < 0 ? null : new DistanceUnitViewModel(Detector.HeightLimit.Min);
        if (_minHeightLimit is not null)
        {
            _minHeightLimit.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(DistanceUnitViewModel.Millimeters))
                {
                    Detector.HeightLimit.Min = _minHeightLimit.Millimeters;
                }
            };
        }
        _maxHeightLimit = Detector.HeightLimit.Max is null or < 0 ? null : new DistanceUnitViewModel(Detector.HeightLimit.Max);
        if (_maxHeightLimit is not null)
        {
            _maxHeightLimit.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(DistanceUnitViewModel.Millimeters))
                {
                    Detector.HeightLimit.Max = _maxHeightLimit.Millimeters;
                }
            };
        }
        // Flags are written to fields so that no setter replaces the children just built. A child
        // exists only for a bound of 0 or more, and in the default unit Value equals Millimeters
        // for area and volume, so the Value check agrees with the null check.
        _isEditMinHeightLimit = _minHeightLimit is not null && _minHeightLimit.Value >= 0;
        _isEditMaxHeightLimit = _maxHeightLimit is not null && _maxHeightLimit.Value >= 0;
        _isEditMinLimitVolume = _minLimitVolume is not null && _minLimitVolume.Value >= 0;
        _isEditMaxLimitVolume = _maxLimitVolume is not null && _maxLimitVolume.Value >= 0;
        _isEditMinLimitArea = _minLimitArea is not null && _minLimitArea.Value >= 0;
        _isEditMaxLimitArea = _maxLimitArea is not null && _maxLimitArea.Value >= 0;
    }

    protected override void ShapesOnRemove(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Only the first removed item is handled. OldItems is taken as non-null, and an item of
        // another type throws InvalidCastException.
        var removeItem = (RendaTra.ShapeRule)e.OldItems![0]!;
        Shapes.Remove(removeItem);
    }

    /// <summary>
    /// Writes every setting back in one pass and does nothing while _constructorFigure is null.
    /// Example: MinLimitArea null with MaxLimitArea at 2500 gives TotalArea Min -1, Max 2500.
    /// </summary>
    protected override void InternalApply()
    {
        if (_constructorFigure is null) return;
        Detector.MinHeight = MinHeight.Millimeters;
        Detector.MaxHeight = MaxHeight.Millimeters;
        Detector.MinSize = GetMinSize();
        Detector.MaxSize = GetMaxSize();
        Detector.ReactionTime = TimeSpan.FromSeconds(ReactionTimeSeconds);
        // These three lines replace the DataLimits objects. The handlers from InitializeVolumes
        // read Detector on each call, so they write into the new objects afterwards.
        Detector.TotalArea = GetDataLimits(MinLimitArea?.Millimeters, MaxLimitArea?.Millimeters);
        Detector.TotalVolume = GetDataLimits(MinLimitVolume?.Millimeters, MaxLimitVolume?.Millimeters);
        Detector.HeightLimit = GetDataLimits(MinHeightLimit?.Millimeters, MaxHeightLimit?.Millimeters);
        Detector.Sensitivity = Sensitivity;
        Detector.MaxDepth = MaxDepth.Millimeters;
        Detector.MinDepth = MinDepth.Millimeters;
    }

    /// <summary>
    /// A null bound becomes -1, which InitializeVolumes reads back as off.
    /// </summary>
    private static DataLimits GetDataLimits(float? min, float? max)
    {
        return new DataLimits { Min = min ?? -1, Max = max ?? -1 };
    }

    /// <summary>
    /// Only hands the HTTP service to the base class; all detector state is set up in
    /// OnParameterInitialized, not here.
    /// </summary>
    public AnalyticsModuleVolumeDetector3DViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
    }
}
