using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Resources.Dialog;

/// <summary>
/// A code in the group dialog's list, ticked when it belongs to the group.
/// </summary>
public class CheckableAlarmCode(AlarmCode alarmCode, bool isChecked) : ViewModelBase
{
    private bool _isChecked = isChecked;

    public AlarmCode AlarmCode { get; } = alarmCode;

    public bool IsChecked
    {
        get => _isChecked;
        set => RaisePropertyChanged(ref _isChecked, value);
    }
}
