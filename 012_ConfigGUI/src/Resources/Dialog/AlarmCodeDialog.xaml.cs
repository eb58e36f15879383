using System.ComponentModel;
using System.Windows.Controls;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Resources.Dialog;

/// <summary>
/// The dialog that adds or edits a code: its name, value and description. OK closes it with true
/// once name and value are given and no other code has either.
/// </summary>
public partial class AlarmCodeDialog : UserControl, INotifyPropertyChanged
{
    private readonly string[] _existingNames;
    private readonly string[] _existingValues;
    private string _codeName = string.Empty;
    private string _codeValue = string.Empty;
    private string? _description;

    public AlarmCodeDialog(string[] existingNames, string[] existingValues)
    {
        _existingNames = existingNames;
        _existingValues = existingValues;
        InitializeComponent();
        DataContext = this;
    }

    public AlarmCodeDialog(AlarmCodeDetailed code, string[] existingNames, string[] existingValues)
        : this(existingNames, existingValues)
    {
        CodeName = code.Name;
        CodeValue = code.CodeValue;
        Description = code.Description;
    }

    public string CodeName
    {
        get => _codeName;
        set
        {
            _codeName = value ?? string.Empty;
            Changed(nameof(CodeName), nameof(IsValid));
        }
    }

    public string CodeValue
    {
        get => _codeValue;
        set
        {
            _codeValue = value ?? string.Empty;
            Changed(nameof(CodeValue), nameof(IsValid));
        }
    }

    public string? Description
    {
        get => _description;
        set
        {
            _description = value;
            Changed(nameof(Description));
        }
    }

    public bool IsValid => CodeName.Trim().Length > 0 && CodeValue.Trim().Length > 0
        && !_existingNames.Contains(CodeName) && !_existingValues.Contains(CodeValue);

    public event PropertyChangedEventHandler? PropertyChanged;

    private void Changed(params string[] names)
    {
        foreach (var name in names)
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
