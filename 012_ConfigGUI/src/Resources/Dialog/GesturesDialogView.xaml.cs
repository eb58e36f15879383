using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.ViewModel;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Resources.Dialog;

/// <summary>
/// The dialog that adds or edits a gesture alarm rule: its name and description, the gesture, the
/// person groups and channel groups it covers and the reaction time. OK closes it with true once
/// the name is given and no other rule has it.
/// </summary>
public partial class GesturesDialogView : UserControl, INotifyPropertyChanged
{
    private readonly string[] _existingRuleNames;
    private string _conditionName = string.Empty;

    public GesturesDialogView(string[] existingRuleNames, ObservableCollection<ChannelsGroup> channelsGroups,
        ObservableCollection<PersonGroup> personGroups)
    {
        _existingRuleNames = existingRuleNames;
        SelectedGesture = (PersonGesture)Gestures[0].Value;
        foreach (var group in channelsGroups)
            CheckableChannelsGroups.Add(new CheckableChannelsGroup(group, false));
        foreach (var group in personGroups)
            CheckablePersonGroups.Add(new CheckablePersonGroup(PersonGroupListVM.Convert(group)));
        InitializeComponent();
        DataContext = this;
    }

    public GesturesDialogView(GestureCondition condition, ObservableCollection<ChannelsGroup> channelsGroups,
        ObservableCollection<PersonGroup> personGroups, string[] existingRuleNames)
        : this(existingRuleNames, channelsGroups, personGroups)
    {
        ConditionName = condition.Name;
        Description = condition.Description;
        SelectedGesture = condition.Gesture;
        ReactionTime = condition.ReactionTime;
        foreach (var group in CheckableChannelsGroups)
            group.IsChecked = condition.ChannelGroups.Any(item => item.Id == group.ChannelsGroup.Id);
        foreach (var group in CheckablePersonGroups)
            group.IsChecked = condition.PersonGroups.Any(item => item.ID == group.PersonGroup.Id);
        // The view is bound already: every binding reads the rule's values again.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
    }

    public IReadOnlyList<EnumerationMember> Gestures { get; } =
        new EnumerationExtension(typeof(PersonGesture)) { OnlyWithDescription = true }.ProvideValues();

    public ObservableCollection<CheckableChannelsGroup> CheckableChannelsGroups { get; } = [];

    public ObservableCollection<CheckablePersonGroup> CheckablePersonGroups { get; } = [];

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

    public PersonGesture SelectedGesture { get; set; }

    public TimeSpan ReactionTime { get; set; } = TimeSpan.FromMinutes(1);

    public bool IsValid => ConditionName.Trim().Length > 0 && !_existingRuleNames.Contains(ConditionName);

    public IReadOnlyList<PersonGroup> SelectedPersonGroups =>
        CheckablePersonGroups.Where(g => g.IsChecked).Select(g => g.PersonGroup.Model).ToList();

    public IReadOnlyList<ChannelsGroup> SelectedChannelGroups =>
        CheckableChannelsGroups.Where(g => g.IsChecked).Select(g => g.ChannelsGroup).ToList();

    public TimeSpan ReactionTimeSpan() => ReactionTime;

    public event PropertyChangedEventHandler? PropertyChanged;
}
