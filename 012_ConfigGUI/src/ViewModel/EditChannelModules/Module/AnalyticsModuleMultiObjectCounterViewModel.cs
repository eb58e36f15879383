/*
 * Edits the object-counter detector of an analytics channel: a list of per-class limit rows, a
 * reaction time and object-size bounds, all written back into the detector settings. The candidate
 * classes are the described ObjectClassType members that also appear in KnowObjectClassTypes. A
 * pool holds the classes no row uses. Each row's AllClassTypes list is kept free of classes picked
 * by other rows. Adding a row, removing one or changing a row's class moves entries between the
 * pool and those lists, re-sorting by Index. OnParameterInitialized loads the detector's stored
 * state and InternalApply copies the edited values back.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Services;
using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

internal class AnalyticsModuleMultiObjectCounterViewModel : ObjectedAnalyticsModuleBase<AnalyticsModuleMultiObjectCounterDetectorView>
{
    // ReSharper disable once MemberCanBePrivate.Global
    public static bool IsProduction => ProductionHelper.IsProduction;
    
    /// <summary>
    /// Reads the first detector entry keyed ObjectCounterDetector on every access and casts it.
    /// First throws when no such entry exists, and the cast throws for another settings type.
    /// </summary>
    public override ClassCounterDetectorSettings Detector =>
        (ClassCounterDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors
            .First(d => d.Key == AnalyticsDetectorType.ObjectCounterDetector).Value;

    private bool _useNeuroTrackingEnabled;
    public bool UseNeuroTrackingEnabled
    {
        get => _useNeuroTrackingEnabled;
        private set => RaisePropertyChanged(ref _useNeuroTrackingEnabled, value);
    }

    /// <summary>
    /// Derived from ReactionTime in OnPropertyChanged. InternalApply stores it into the detector.
    /// </summary>
    private float _reactionTimeSeconds;
    public float ReactionTimeSeconds
    {
        get => _reactionTimeSeconds;
        set => RaisePropertyChanged(ref _reactionTimeSeconds, value);
    }
    
    private double _reactionTime;
    public double ReactionTime
    {
        get => _reactionTime;
        set => RaisePropertyChanged(ref _reactionTime, value);
    }

    private bool _canRemoveLimit;
    public bool CanRemoveLimit
    {
        get => _canRemoveLimit;
        private set => RaisePropertyChanged(ref _canRemoveLimit, value);
    }

    /// <summary>
    /// Upper bound on the number of limit rows. AddObjectClass does nothing once it is reached.
    /// </summary>
    private readonly float _maxCountClasses = 4;
    /// <summary>
    /// Fixed lookup of every candidate class. The same EnumerationMember instances found here are
    /// added to and removed from the pool and the row lists.
    /// </summary>
    private readonly ObservableCollection<EnumerationMember> _allObjectTypes = new();
    /// <summary>
    /// Classes not chosen by any row. It is rebuilt as a new sorted collection whenever an entry is
    /// returned to it.
    /// </summary>
    private ObservableCollection<EnumerationMember> _availableObjectTypes = new();

    public ICommand AddObjectClassCommand { get; }
    public CommandWithOneParameterHandler<LimitClassObjectViewModel> RemoveCommand { get; }

    public AnalyticsModuleMultiObjectCounterViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        AddObjectClassCommand = new CommandHandler(AddObjectClass);
        // Removal is disabled while only one row remains.
        RemoveCommand = new CommandWithOneParameterHandler<LimitClassObjectViewModel>(RemoveObjectClass, _ => Limits.Count > 1);
        InitializeObjectTypes();
    }

    void InitializeObjectTypes()
    {
        EnumerationExtension enumerationExtension = new EnumerationExtension(typeof(ObjectClassType))
            {OnlyWithDescription = true};

        var ObjectClassTypes = KnowObjectClassType.KnowObjectClassTypes.ToArray();
        // Indexes start at 1 and follow enumeration order among the kept members. If only the
        // third and fifth described members are known, they get Index 1 and 2, which later
        // re-sorting relies on.
        var index = 1;
        foreach (EnumerationMember x in enumerationExtension.ProvideValues())
        {
            if (ObjectClassTypes.Contains((ObjectClassType)x.Value))
            {
                x.Index = index++;
                _availableObjectTypes.Add(x);
                _allObjectTypes.Add(x);
            }
        }
    }

    private void RemoveObjectClass(LimitClassObjectViewModel viewModel)
    {
        // Detach first so the removed row no longer moves classes between lists.
        viewModel.ClassChanged -= LimitClassObjectViewModelOnClassChanged;

        Limits.Remove(viewModel);
        // The removed row's class goes back to the pool and to every remaining row. The lists are
        // then re-sorted, so the class reappears at its original position instead of at the end.
        var first = _allObjectTypes.First(x => (ObjectClassType)x.Value == viewModel.SelectedClassType);
        _availableObjectTypes.Add(first);
        _availableObjectTypes = new ObservableCollection<EnumerationMember>(_availableObjectTypes.OrderBy(x=>x.Index));

        foreach (LimitClassObjectViewModel multiObjectClassViewModel in Limits)
        {
            multiObjectClassViewModel.AllClassTypes.Add(first);
            // The Add above runs on the old list, which is then replaced by a new sorted copy.
            multiObjectClassViewModel.AllClassTypes = new ObservableCollection<EnumerationMember>(multiObjectClassViewModel.AllClassTypes.OrderBy(x=>x.Index));
        }

        UpdateCanRemoveLimits();
    }
    
    private void UpdateCanRemoveLimits()
    {
        CanRemoveLimit = Limits.Count > 1;
        RemoveCommand.RaiseCanExecuteChanged();
    }

    private void AddObjectClass()
    {
        // Count is compared with the float cap, so at 4 rows nothing is added.
        if(Limits.Count >= _maxCountClasses)
            return;
        
        // The new row takes the lowest-Index free class and is given the current pool as its
        // choices. That class is then removed from the existing rows' lists and from the pool.
        EnumerationMember firstAvailable = _availableObjectTypes.First();
        LimitClassObjectViewModel vm 
            = new LimitClassObjectViewModel((ObjectClassType)firstAvailable.Value, new DataLimits(), _availableObjectTypes);
        vm.ClassChanged += LimitClassObjectViewModelOnClassChanged;
        foreach (LimitClassObjectViewModel multiObjectClassViewModel in Limits)
        {
            multiObjectClassViewModel.AllClassTypes.Remove(firstAvailable);
            
        }
        Limits.Add(vm);
        _availableObjectTypes.Remove(firstAvailable);
        UpdateCanRemoveLimits();
    }

    private void LimitClassObjectViewModelOnClassChanged(object? sender, MultiCountClassArgs e)
    {
        // The class a row gave up returns to the pool and to the other rows' lists. The class it
        // picked is then removed from the other rows and from the pool. The sender's own list is
        // never modified here.
        var oldValue = _allObjectTypes.First(x => (ObjectClassType)x.Value == e.OldValue);
        _availableObjectTypes.Add(oldValue);
        _availableObjectTypes = new ObservableCollection<EnumerationMember>(_availableObjectTypes.OrderBy(x => x.Index));

        foreach (LimitClassObjectViewModel multiObjectClassViewModel in Limits)
        {
            if(multiObjectClassViewModel == sender) continue;
            
            multiObjectClassViewModel.AllClassTypes.Add(oldValue);
            multiObjectClassViewModel.AllClassTypes = new ObservableCollection<EnumerationMember>(
                multiObjectClassViewModel.AllClassTypes.OrderBy(x => x.Index));
        }

        // Оставляем только доступные классы
        var newValue = _allObjectTypes.First(x => (ObjectClassType)x.Value == e.NewValue);
        foreach (LimitClassObjectViewModel multiObjectClassViewModel in Limits)
        {
            if (multiObjectClassViewModel == sender)
                continue;
            multiObjectClassViewModel.AllClassTypes.Remove(newValue);
        }

        _availableObjectTypes.Remove(newValue);
    }

    private ObservableCollection<LimitClassObjectViewModel> _limits;
    public ObservableCollection<LimitClassObjectViewModel> Limits
    {
        get => _limits;
        set => RaisePropertyChanged(ref _limits, value);
    }

    /// <summary>
    /// Only ReactionTime has a side effect. Its converted seconds value is written into the
    /// detector immediately, not just at Apply.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(ReactionTime):
                ReactionTimeSeconds = ReactionTimeHelper.GetReactionTimeSecond(ReactionTime);
                Detector.ReactionTime = TimeSpan.FromSeconds(ReactionTimeSeconds);
                break;
        }
    }

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();

        // The parameter must be a (ChannelInfo, ISaveSettingsProvider, ImageSize) tuple, or the
        // cast throws. ChannelInfo has to be assigned before Detector is read below.
        var (channelInfo, _, _) = ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter;
        ChannelInfo = channelInfo;

        // Assigning the field skips OnPropertyChanged, so loading does not convert the value and
        // write it back into the detector.
        _reactionTime = ReactionTimeHelper.GetReactionTimeFloat(Detector.ReactionTime.TotalSeconds);
        ReactionTimeSeconds = (float)Detector.ReactionTime.TotalSeconds;
        Limits = new ObservableCollection<LimitClassObjectViewModel>();
        foreach (var limit in Detector.Limits)
        {
            // Each stored limit becomes a row, and its class is taken out of the pool.
            var multiObjectClassViewModel = new LimitClassObjectViewModel(limit.ClassType, limit.Limit, _availableObjectTypes);
            multiObjectClassViewModel.ClassChanged += LimitClassObjectViewModelOnClassChanged;
            Limits.Add(multiObjectClassViewModel);
            //remove from collection
            var first = _allObjectTypes.First(x => (ObjectClassType)x.Value == multiObjectClassViewModel.SelectedClassType);
            _availableObjectTypes.Remove(first);
        }

        // For every pair of distinct rows, one row's class is removed from the other's list, so no
        // row offers a class another row already holds.
        foreach (var detectorReaction in Limits)
        {
            foreach (LimitClassObjectViewModel multiObjectClassViewModel in Limits)
            {
                if (multiObjectClassViewModel == detectorReaction) continue;
                var first = _allObjectTypes.First(x => (ObjectClassType)x.Value == detectorReaction.SelectedClassType);
                multiObjectClassViewModel.AllClassTypes.Remove(first);
            }
        }

        OnParameterObjectInitialized(Detector.MinObjectSize, Detector.MaxObjectSize);

        InitDetectorSettings();
        
        UseNeuroTrackingEnabled = ChannelInfo.AnalyticsChannel.Analytics.Analyse.NeuroTracking;

        UpdateCanRemoveLimits();
    }

    /// <summary>
    /// Pushes the base class's current minimum size into the detector.
    /// </summary>
    protected override void SetMinSize()
    {
        Detector.MinObjectSize = GetMinSize();
    }

    /// <summary>
    /// Pushes the base class's current maximum size into the detector.
    /// </summary>
    protected override void SetMaxSize()
    {
        Detector.MaxObjectSize = GetMaxSize();
    }

    protected override void InternalApply()
    {
        // Nothing is applied without a constructor figure, including the limits, reaction time and
        // sensitivity.
        if (_constructorFigure is null)
        {
            return;
        }

        Shapes = _constructorFigure.Shapes;
        // Rows are converted to SDK limits in list order.
        Detector.Limits = Limits.Select(x => x.ConvertToSDK()).ToArray();
        Detector.ReactionTime = TimeSpan.FromSeconds(ReactionTimeSeconds);
        Detector.Sensitivity = Sensitivity;
    }
}

/// <summary>
/// Carries a row's class before and after a change, as raised by ClassChanged.
/// </summary>
record MultiCountClassArgs(ObjectClassType OldValue, ObjectClassType NewValue);
