using ConfigGUI.ViewModel.Base;

namespace ConfigGUI.ViewModel.CarStorageViewModels;

/// <summary>
/// Wraps a car group with a checked state, for the lists where groups are ticked (a car's groups,
/// a plate trigger's groups).
/// </summary>
public class CheckableCarGroup : ViewModelBase
{
    private CarGroupVM _carGroup;
    private bool _isChecked;

    public CarGroupVM CarGroup
    {
        get => _carGroup;
        set => RaisePropertyChanged(ref _carGroup, value);
    }

    public bool IsChecked
    {
        get => _isChecked;
        set => RaisePropertyChanged(ref _isChecked, value);
    }

    public CheckableCarGroup(CarGroupVM carGroup, bool isChecked)
    {
        _carGroup = carGroup;
        _isChecked = isChecked;
    }
}
