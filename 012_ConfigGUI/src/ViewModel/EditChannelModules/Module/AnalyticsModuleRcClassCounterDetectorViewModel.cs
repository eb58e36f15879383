/*
 * Edits the class-counter detector of one channel: a list of per-class limit rows, a reaction time
 * and the min/max object sizes. On initialization it reads the detector from the channel's
 * analytics and builds one LimitClassObjectViewModel per stored limit. It then takes each used
 * class out of the shared pool and out of the other rows' choices, so a class picked in one row is
 * not offered by the others. Adding a row, removing one or changing a row's class moves the
 * affected member between the pool and the rows' AllClassTypes lists, which are kept ordered by
 * Index. InternalApply writes the limits, reaction time and sensitivity back to the detector.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ConfigGUI.Model;
using ConfigGUI.View.EditChannelModules.Module;
using Config.GUI.Helpers.Wpf;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Utils;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

internal class AnalyticsModuleRcClassCounterDetectorViewModel : ObjectedAnalyticsModuleBase<AnalyticsModuleRcClassCounterDetectorView>
{
    #region Fields

    private float _reactionTimeSeconds;
    private double _reactionTime;
    private ObservableCollection<LimitClassObjectViewModel> _limits;
    /// <summary>
    /// Upper bound on rows; AddObjectClass does nothing once Limits holds this many.
    /// </summary>
    private readonly int _maxCountClasses = 5;
    /// <summary>
    /// Every supported class, filled once in InitializeObjectTypes and only read afterwards;
    /// lookups here give the member instance that is then added to or removed from the other lists.
    /// </summary>
    private readonly ObservableCollection<EnumerationMember> _allObjectTypes = [];
    /// <summary>
    /// Classes not used by any row; new rows are handed the instance held here at the time they are
    /// created.
    /// </summary>
    private ObservableCollection<EnumerationMember> _availableObjectTypes = [];
    private bool _canRemoveLimit;

    #endregion

    #region Properties

    /// <summary>
    /// Looked up again on every access; First throws if the channel's analytics have no
    /// RcClassCounterDetector entry.
    /// </summary>
    public override RcClassCounterDetectorSettings Detector =>
        (RcClassCounterDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors
            .First(d => d.Key == AnalyticsDetectorType.RcClassCounterDetector).Value;

    public ObservableCollection<LimitClassObjectViewModel> Limits
    {
        get => _limits;
        set => RaisePropertyChanged(ref _limits, value);
    }

    public float ReactionTimeSeconds
    {
        get => _reactionTimeSeconds;
        set => RaisePropertyChanged(ref _reactionTimeSeconds, value);
    }

    public double ReactionTime
    {
        get => _reactionTime;
        set => RaisePropertyChanged(ref _reactionTime, value);
    }

    public bool CanRemoveLimit
    {
        get => _canRemoveLimit;
        private set => RaisePropertyChanged(ref _canRemoveLimit, value);
    }

    #endregion

    #region Commands

    public System.Windows.Input.ICommand AddObjectClassCommand { get; }
    public CommandWithOneParameterHandler<LimitClassObjectViewModel> RemoveCommand { get; }

    #endregion

    #region Constructor

    public AnalyticsModuleRcClassCounterDetectorViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        AddObjectClassCommand = new CommandHandler(AddObjectClass, null);
        // Removal is allowed only while more than one row exists, so the command can never empty
        // the list.
        RemoveCommand = new CommandWithOneParameterHandler<LimitClassObjectViewModel>(RemoveObjectClass,
            _ => Limits.Count > 1);
        InitializeObjectTypes();
    }

    private void InitializeObjectTypes()
    {
        // Keeps only described members that are also in ObjectClassTypesForArm, numbering them 1,
        // 2, 3… in enumeration order; later re-sorts by Index restore this order.
        var extension = new EnumerationExtension(typeof(ObjectClassType)) { OnlyWithDescription = true };
        var supportedTypes = KnowObjectClassType.ObjectClassTypesForArm.ToArray();
        var index = 1;

        foreach (var member in extension.ProvideValues())
        {
            if (supportedTypes.Contains((ObjectClassType)member.Value))
            {
                member.Index = index++;
                _availableObjectTypes.Add(member);
                _allObjectTypes.Add(member);
            }
        }
    }

    #endregion

    #region Override

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        // Parameter must be exactly this three-element tuple, or the cast throws.
        var (channel, channels, imageSize) =
            ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter;

        ChannelInfo = channel;
        // Sets the field, not the property, so the ReactionTime case in OnPropertyChanged does not
        // run and write back to the detector while loading.
        _reactionTime = ReactionTimeHelper.GetReactionTimeFloat(Detector.ReactionTime.TotalSeconds);
        ReactionTimeSeconds = (float)Detector.ReactionTime.TotalSeconds;
        Limits = [];

        foreach (var limit in Detector.Limits)
        {
            var viewModel = new LimitClassObjectViewModel(limit.ClassType, limit.Limit, _availableObjectTypes);
            viewModel.ClassChanged += LimitClassObjectViewModelOnClassChanged;
            Limits.Add(viewModel);
            // Throws if a stored limit uses a class outside the supported set.
            var type = _allObjectTypes.First(x => (ObjectClassType)x.Value == viewModel.SelectedClassType);
            _availableObjectTypes.Remove(type);
        }

        // Second pass over the finished list: with rows A (class X) and B (class Y), X is removed
        // from B's choices and Y from A's.
        foreach (var detectorReaction in Limits)
        {
            foreach (var limitClassObjectViewModel in Limits)
            {
                if (limitClassObjectViewModel == detectorReaction) continue;

                var type = _allObjectTypes.First(x => (ObjectClassType)x.Value == detectorReaction.SelectedClassType);
                limitClassObjectViewModel.AllClassTypes.Remove(type);
            }
        }

        OnParameterObjectInitialized(Detector.MinObjectSize, Detector.MaxObjectSize);
        InitDetectorSettings();
        UpdateCanRemoveLimits();
    }

    private void RemoveObjectClass(LimitClassObjectViewModel viewModel)
    {
        viewModel.ClassChanged -= LimitClassObjectViewModelOnClassChanged;
        Limits.Remove(viewModel);
        // The freed class goes back into the pool and into each remaining row; the lists are then
        // rebuilt sorted by Index, so a pool of [1, 3] receiving 2 becomes [1, 2, 3].
        var type = _allObjectTypes.First(x => (ObjectClassType)x.Value == viewModel.SelectedClassType);
        _availableObjectTypes.Add(type);
        _availableObjectTypes =
            new ObservableCollection<EnumerationMember>(_availableObjectTypes.OrderBy(x => x.Index));

        foreach (var limitClassObjectViewModel in Limits)
        {
            limitClassObjectViewModel.AllClassTypes.Add(type);
            limitClassObjectViewModel.AllClassTypes =
                new ObservableCollection<EnumerationMember>(limitClassObjectViewModel.AllClassTypes
                    .OrderBy(x => x.Index));
        }

        UpdateCanRemoveLimits();
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(ReactionTime):
                // Editing ReactionTime converts it to seconds and writes it into the detector at
                // once, not only on apply.
                ReactionTimeSeconds = ReactionTimeHelper.GetReactionTimeSecond(ReactionTime);
                Detector.ReactionTime = TimeSpan.FromSeconds(ReactionTimeSeconds);
                break;
        }
    }

    #endregion

    #region Commands

    private void AddObjectClass()
    {
        if (Limits.Count >= _maxCountClasses) return;

        // Takes the lowest-Index free class; First throws if the pool is empty.
        var enumerationMember = _availableObjectTypes.First();
        // A new row starts with default DataLimits.
        var viewModel = new LimitClassObjectViewModel((ObjectClassType)enumerationMember.Value, new DataLimits(),
            _availableObjectTypes);

        viewModel.ClassChanged += LimitClassObjectViewModelOnClassChanged;

        foreach (var limitClassObjectViewModel in Limits)
        {
            limitClassObjectViewModel.AllClassTypes.Remove(enumerationMember);
        }

        Limits.Add(viewModel);
        _availableObjectTypes.Remove(enumerationMember);
        UpdateCanRemoveLimits();
    }

    private void UpdateCanRemoveLimits()
    {
        CanRemoveLimit = Limits.Count > 1;
        // Lets the bound command re-query its predicate, which uses the same count rule.
        RemoveCommand.RaiseCanExecuteChanged();
    }

    private void LimitClassObjectViewModelOnClassChanged(object sender, MultiCountClassArgs e)
    {
        // The row's previous class is freed: back into the pool and into the choices of every
        // other row, each list re-sorted by Index.
        var oldMember = _allObjectTypes.First(x => (ObjectClassType)x.Value == e.OldValue);
        _availableObjectTypes.Add(oldMember);
        _availableObjectTypes =
            new ObservableCollection<EnumerationMember>(_availableObjectTypes.OrderBy(x => x.Index));

        foreach (var limitClassObjectViewModel in Limits.Where(limitClassObjectViewModel =>
                     limitClassObjectViewModel != sender))
        {
            limitClassObjectViewModel.AllClassTypes.Add(oldMember);
            limitClassObjectViewModel.AllClassTypes =
                new ObservableCollection<EnumerationMember>(limitClassObjectViewModel.AllClassTypes
                    .OrderBy(x => x.Index));
        }

        // The newly chosen class is then taken from the other rows and the pool; the sender itself
        // is skipped in both loops.
        var enumerationMember = _allObjectTypes.First(x => (ObjectClassType)x.Value == e.NewValue);

        foreach (var limitClassObjectViewModel in Limits.Where(limitClassObjectViewModel =>
                     limitClassObjectViewModel != sender))
        {
            limitClassObjectViewModel.AllClassTypes.Remove(enumerationMember);
        }

        _availableObjectTypes.Remove(enumerationMember);
    }

    #endregion

    protected override void SetMinSize()
    {
        Detector.MinObjectSize = GetMinSize();
    }

    protected override void SetMaxSize()
    {
        Detector.MaxObjectSize = GetMaxSize();
    }

    protected override void InternalApply()
    {
        // Without a figure constructor nothing is written, including limits and reaction time.
        if (_constructorFigure == null) return;

        Shapes = _constructorFigure.Shapes;

        // Replaces the detector's limits with one converted entry per row, in row order.
        Detector.Limits =
            Limits.Select(x => x.ConvertToSDK()).ToArray();

        // Set again here from ReactionTimeSeconds, so the saved value matches the current seconds
        // field.
        Detector.ReactionTime = TimeSpan.FromSeconds(ReactionTimeSeconds);
        Detector.Sensitivity = Sensitivity;
    }
}
