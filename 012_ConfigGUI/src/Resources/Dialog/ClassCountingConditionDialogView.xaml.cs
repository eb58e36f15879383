using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using Config.GUI.Helpers.Wpf;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Resources.Dialog;

/// <summary>
/// The dialog that adds or edits a class-counting alarm rule: its name and description, the object
/// class, whether the count must fall below or rise above the value, the channel group and the
/// reaction time. OK closes it with true once the name is given and no other rule has it.
/// </summary>
public partial class ClassCountingConditionDialogView : UserControl, INotifyPropertyChanged
{
    private readonly string[] _existingRuleNames;
    private string _conditionName = string.Empty;

    public ClassCountingConditionDialogView(string[] existingRuleNames, ObservableCollection<ChannelsGroup> channelsGroups)
    {
        _existingRuleNames = existingRuleNames;
        ChannelsGroups = channelsGroups;
        ClassType = (ObjectClassType)ClassTypes[0].Value;
        SelectedGroup = channelsGroups.FirstOrDefault();
        InitializeComponent();
        DataContext = this;
    }

    public ClassCountingConditionDialogView(ClassCountingCondition condition, ObservableCollection<ChannelsGroup> channelsGroups,
        string[] existingRuleNames)
        : this(existingRuleNames, channelsGroups)
    {
        ConditionName = condition.Name;
        Description = condition.Description;
        ClassType = condition.ClassType;
        Value = condition.Value;
        ReactionTime = condition.ReactionTime;
        SelectedRuleType = condition.ConditionType;
        SelectedGroup = channelsGroups.FirstOrDefault(g => g.Id == condition.Group?.Id);
        // The view is bound already: every binding reads the rule's values again.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
    }

    public IReadOnlyList<EnumerationMember> ClassTypes { get; } =
        new EnumerationExtension(typeof(ObjectClassType)) { OnlyWithDescription = true }.ProvideValues();

    public IReadOnlyList<EnumerationMember> RuleTypes { get; } =
        new EnumerationExtension(typeof(ClassCountingConditionType)).ProvideValues();

    public ObservableCollection<ChannelsGroup> ChannelsGroups { get; }

    public string ConditionName
    {
        get => _conditionName;
        set
        {
            _conditionName = value ?? string.Empty;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ConditionName)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsValid)));
        }
    }

    public string? Description { get; set; }

    public ObjectClassType ClassType { get; set; }

    public int Value { get; set; } = 1;

    public ClassCountingConditionType SelectedRuleType { get; set; }

    public ChannelsGroup? SelectedGroup { get; set; }

    public TimeSpan ReactionTime { get; set; } = TimeSpan.FromMinutes(1);

    public bool IsValid => ConditionName.Trim().Length > 0 && !_existingRuleNames.Contains(ConditionName);

    public TimeSpan ReactionTimeSpan() => ReactionTime;

    public event PropertyChangedEventHandler? PropertyChanged;
}
