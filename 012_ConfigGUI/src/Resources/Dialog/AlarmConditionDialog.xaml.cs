using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Resources.Dialog;

/// <summary>
/// The dialog that adds or edits an alarm rule (codes, cars): its name and description, which
/// groups of objects and of channels it covers and how the event must relate to them. OK closes it
/// with true once the name is given and no other rule has it.
/// </summary>
public partial class AlarmConditionDialog : UserControl, INotifyPropertyChanged
{
    private readonly string[] _existingRuleNames;
    private string _conditionName = string.Empty;
    private string? _description;
    private string _hint = string.Empty;
    private ItemRule _itemRule;
    private ItemRule _channelRule;

    public static ObservableCollection<ItemRule> ChannelRules { get; } =
    [
        new("Канал из любой выбранной группы", ObjectsToGroupRelationType.ObjectInAnySets),
        new("Канал, не принадлежащий выбранным группам", ObjectsToGroupRelationType.ObjectNotInAnySets)
    ];

    public AlarmConditionDialog(string[] existingRuleNames, ObservableCollection<ItemRule> itemRules)
    {
        _existingRuleNames = existingRuleNames;
        ItemRules = itemRules;
        _itemRule = itemRules[0];
        _channelRule = ChannelRules[0];
        InitializeComponent();
        DataContext = this;
    }

    public ObservableCollection<ItemRule> ItemRules { get; }

    public ObservableCollection<AlarmConditionGroup> CheckableGroups { get; } = [];

    public ObservableCollection<CheckableChannelsGroup> CheckableChannelsGroups { get; } = [];

    public string ConditionName
    {
        get => _conditionName;
        set => Set(ref _conditionName, value ?? string.Empty, nameof(ConditionName), nameof(IsValid));
    }

    public string? Description
    {
        get => _description;
        set => Set(ref _description, value, nameof(Description));
    }

    public string Hint
    {
        get => _hint;
        set => Set(ref _hint, value, nameof(Hint));
    }

    /// <summary>
    /// A rule read from an expression is shown as the rule of this dialog's list with its relation.
    /// </summary>
    public ItemRule ItemRule
    {
        get => _itemRule;
        set => Set(ref _itemRule, ItemRules.FirstOrDefault(r => r.Type == value.Type) ?? value, nameof(ItemRule));
    }

    public ItemRule ChannelRule
    {
        get => _channelRule;
        set => Set(ref _channelRule, ChannelRules.FirstOrDefault(r => r.Type == value.Type) ?? value, nameof(ChannelRule));
    }

    public bool IsValid => ConditionName.Trim().Length > 0 && !_existingRuleNames.Contains(ConditionName);

    public event PropertyChangedEventHandler? PropertyChanged;

    private void Set<T>(ref T field, T value, params string[] names)
    {
        field = value;
        foreach (var name in names)
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
