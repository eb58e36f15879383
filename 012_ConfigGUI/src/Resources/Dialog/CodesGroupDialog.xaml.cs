using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Resources.Dialog;

/// <summary>
/// The dialog that adds or edits a group of codes: its name, description and the codes ticked as
/// its members. OK closes it with true once the name is given and no other group has it.
/// </summary>
public partial class CodesGroupDialog : UserControl, INotifyPropertyChanged
{
    private readonly string[] _existingNames;
    private string _groupName = string.Empty;
    private string? _groupDescription;

    public CodesGroupDialog(IEnumerable<AlarmCode> codes, string[] existingNames)
        : this(codes, existingNames, _ => false)
    {
    }

    public CodesGroupDialog(CodesGroupDetailed group, IEnumerable<AlarmCode> codes, string[] existingNames)
        : this(codes, existingNames, code => group.Codes.Any(c => c.Id == code.Id))
    {
        GroupName = group.Name;
        GroupDescription = group.Description;
    }

    private CodesGroupDialog(IEnumerable<AlarmCode> codes, string[] existingNames, Func<AlarmCode, bool> isMember)
    {
        _existingNames = existingNames;
        FilteredCheckableAlarmCodes = new ObservableCollection<CheckableAlarmCode>(
            codes.Select(code => new CheckableAlarmCode(code, isMember(code))));
        InitializeComponent();
        DataContext = this;
    }

    public ObservableCollection<CheckableAlarmCode> FilteredCheckableAlarmCodes { get; }

    public string GroupName
    {
        get => _groupName;
        set
        {
            _groupName = value ?? string.Empty;
            Changed(nameof(GroupName), nameof(IsValid));
        }
    }

    public string? GroupDescription
    {
        get => _groupDescription;
        set
        {
            _groupDescription = value;
            Changed(nameof(GroupDescription));
        }
    }

    public bool IsValid => GroupName.Trim().Length > 0 && !_existingNames.Contains(GroupName);

    public event PropertyChangedEventHandler? PropertyChanged;

    private void Changed(params string[] names)
    {
        foreach (var name in names)
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
