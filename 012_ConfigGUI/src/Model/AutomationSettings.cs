/*
 * Holds one automation rule as an optional trigger paired with an optional action, both written to
 * JSON and set through the NotifyObject base's RaisePropertyChanged. The two Available lists are
 * left out of JSON and start empty, so any choices must be added to them after loading.
 */
using System;
using ConfigGUI.ViewModel.EditChannelModules;
using JetBrains.Annotations;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace ConfigGUI.Model;

public class AutomationSettings : NotifyObject
{
    private IAutomationTrigger? _trigger = null;
    [JsonProperty]
    [CanBeNull]
    public IAutomationTrigger? Trigger
    {
        get => _trigger;
        set => RaisePropertyChanged(ref _trigger, value);
    }

    private IAutomationAction? _action = null;
    [JsonProperty]
    [CanBeNull]
    public IAutomationAction? Action
    {
        get => _action;
        set => RaisePropertyChanged(ref _action, value);
    }

    /// <summary>
    /// Not serialized, so an object read back from JSON has an empty list here.
    /// </summary>
    [JsonIgnore]
    public ObservableCollection<IAutomationTrigger> AvailableTriggers { get; } = [ ];

    [JsonIgnore]
    public ObservableCollection<IAutomationAction> AvailableActions { get; } = [ ];

}
