using System.Collections.ObjectModel;
using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Model.Data;
using ConfigGUI.Model.Video;
using ConfigGUI.View.EditChannelModules;
using ConfigGUI.ViewModel.Base;
using AnalyticsDetectorType = TelreRex.Analytics.SDK.AnalyticsDetectorType;
using CrossLineDetectorSettings = TelreRex.Analytics.SDK.CrossLineDetectorSettings;
using IntrusionDetectorSettings = TelreRex.Analytics.SDK.IntrusionDetectorSettings;
using RcCrossLineDetectorSettings = TelreRex.Analytics.SDK.RcCrossLineDetectorSettings;
using RcIntrusionDetectorSettings = TelreRex.Analytics.SDK.RcIntrusionDetectorSettings;
using ZoneControlDetectorSettings = TelreRex.Analytics.SDK.ZoneControlDetectorSettings;
using TelreRex.Analytics.SDK.Http;
using AutomationSettings = ConfigGUI.Model.AutomationSettings;

namespace ConfigGUI.ViewModel.EditChannelModules;

/// <summary>
/// The channel's automation: a list of rules, each a trigger (an event of one of the channel's
/// detectors) and an action (a user event of the video server, raised through its macro). The
/// rules are the channel's ChannelAutomationSettings, which the editor's save converts and sends.
/// </summary>
public sealed class EditChannelAutomationViewModel : HttpServiceViewModel<EditChannelAutomation, DataModel>
{
    private readonly CancellationTokenSource _cancellation = new();
    private AnalyticsChannel _channel = null!;
    private IReadOnlyList<IAutomationAction> _userEvents = [];
    private ObservableCollection<AutomationSettings> _rules = [];

    public EditChannelAutomationViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        AddRuleCommand = new CommandHandler(AddRule);
        RemoveRuleCommand = new CommandWithOneParameterHandler<AutomationSettings>(rule => Rules.Remove(rule));
    }

    public ObservableCollection<AutomationSettings> Rules => _rules;

    public ICommand AddRuleCommand { get; }

    public ICommand RemoveRuleCommand { get; }

    protected override async void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        (_channel, IVideoControllerManager videoController, _, _, _) =
            ((AnalyticsChannel, IVideoControllerManager, IVisualConnector, ISaveSettingsProvider, Action))Parameter!;
        _rules = _channel.ChannelAutomationSettings.AutomationSettings;
        OnPropertyChanged(nameof(Rules));

        foreach (var rule in Rules)
            FillTriggers(rule);

        try
        {
            _userEvents = await videoController.GetUserEventsAsync(_cancellation.Token);
        }
        catch (OperationCanceledException)
        {
            return;
        }
        catch (Exception exception)
        {
            ConnectError = DescribeError(exception);
        }

        foreach (var rule in Rules)
            FillActions(rule);
    }

    public override void Dispose()
    {
        _cancellation.Cancel();
        base.Dispose();
    }

    private void AddRule()
    {
        var rule = new AutomationSettings();
        FillTriggers(rule);
        FillActions(rule);
        Rules.Add(rule);
    }

    /// <summary>
    /// The triggers that the channel's detectors raise, each event type once; the rule's own
    /// trigger stands in the list in place of the new one of its type, so that it stays selected.
    /// </summary>
    private void FillTriggers(AutomationSettings rule)
    {
        rule.AvailableTriggers.Clear();
        var triggers = _channel.Analytics.Detectors.Keys
            .SelectMany(DetectorTriggers)
            .Prepend(rule.Trigger)
            .OfType<IAutomationTrigger>()
            .Distinct(new AutomationTriggerByEventTypeEqualityComparer());
        foreach (var trigger in triggers)
        {
            FillShapeChoices(trigger);
            rule.AvailableTriggers.Add(trigger);
        }
    }

    /// <summary>
    /// A line, area or zone trigger chooses one of the detector's lines, areas or its zone,
    /// numbered from 1 as the save converts them; the trigger's own choice stays selected.
    /// </summary>
    private void FillShapeChoices(IAutomationTrigger trigger)
    {
        Func<int, IAnalyticsEventTriggerSettings>? create = trigger switch
        {
            LineCrossedTrigger => index => new LineCrossedSettings(index),
            IntrusionTrigger => index => new IntrusionSettings(index),
            ZoneActiveTrigger => index => new ZoneActiveSettings(index),
            ZoneInactiveTrigger => index => new ZoneInactiveSettings(index),
            _ => null
        };
        if (create == null || trigger.AvailableSettings.IsFilled) return;

        int count = _channel.Analytics.Detectors.Values.Sum(detector => (trigger, detector) switch
        {
            (LineCrossedTrigger, CrossLineDetectorSettings lines) => lines.Lines?.Count ?? 0,
            (LineCrossedTrigger, RcCrossLineDetectorSettings lines) => lines.Lines?.Count ?? 0,
            (IntrusionTrigger, IntrusionDetectorSettings areas) => areas.Areas?.Count ?? 0,
            (IntrusionTrigger, RcIntrusionDetectorSettings areas) => areas.Areas?.Count ?? 0,
            (ZoneActivityTrigger, ZoneControlDetectorSettings) => 1,
            _ => 0
        });
        int selected = trigger.CurrentSetting?.Index ?? 0;
        trigger.AvailableSettings.FillWith(Enumerable.Range(1, count)
            .Select(index => index == selected ? trigger.CurrentSetting! : create(index)));
        if (selected < 1 || selected > count)
            trigger.CurrentSetting = trigger.AvailableSettings.FirstOrDefault()!;
    }

    private void FillActions(AutomationSettings rule)
    {
        rule.AvailableActions.Clear();
        foreach (var action in _userEvents)
            rule.AvailableActions.Add(rule.Action != null && rule.Action.IsTheSame(action) ? rule.Action : action);
    }

    /// <summary>
    /// A detector kind that the trigger list does not know raises no trigger here.
    /// </summary>
    private static IEnumerable<IAutomationTrigger> DetectorTriggers(AnalyticsDetectorType type)
    {
        try
        {
            return AnalyticsEventTrigger.GetAnalyticsEventTrigger(type);
        }
        catch (ArgumentOutOfRangeException)
        {
            return [];
        }
    }
}
