using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.CarStorageViewModels;

/// <summary>
/// Car row that can be ticked in the multi-select window; it inherits all car data and only adds
/// the checked state.
/// </summary>
internal class CheckableCar:CarDataVM
{
    private bool _isChecked;
    
    /// <summary>
    /// Помечен / выделен ли элемент списка в окне множественного выбора
    /// </summary>
    public bool IsChecked
    {
        get => _isChecked;
        set => RaisePropertyChanged(ref _isChecked, value);
    }

    public CheckableCar()
    {
    }
}

/// <summary>
/// Wraps a car colour with a checked state for the multi-select window; the wrapped view model is
/// kept by reference and not copied.
/// </summary>
internal class CheckableColor : ViewModelBase
{
    private CarColorVM _carColorVM;
    private bool _isChecked;

    /// <summary>
    /// Вьюмодель цвета машины.
    /// </summary>
    public CarColorVM CarColorVM
    {
        get => _carColorVM;
        set => RaisePropertyChanged(ref _carColorVM, value);
    }

    /// <summary>
    /// Помечен / выделен ли элемент списка в окне множественного выбора
    /// </summary>
    public bool IsChecked
    {
        get => _isChecked;
        set => RaisePropertyChanged(ref _isChecked, value);
    }

    /// <summary>
    /// The initial checked state is set by the caller, so previously selected colours can open
    /// already ticked.
    /// </summary>
    public CheckableColor(CarColorVM carColorVM, bool isChecked)
    {
        CarColorVM = carColorVM;
        IsChecked = isChecked;
    }
}

/// <summary>
/// Wraps a car owner with a checked state for the multi-select window.
/// </summary>
internal class CheckableOwner : ViewModelBase
{
    private CarOwnerVM _carOwnerVM;
    private bool _isChecked;

    /// <summary>
    /// Вьюмодель владельца машины.
    /// </summary>
    public CarOwnerVM CarOwnerVM
    {
        get => _carOwnerVM;
        set => RaisePropertyChanged(ref _carOwnerVM, value);
    }

    /// <summary>
    /// Помечен / выделен ли элемент списка в окне множественного выбора
    /// </summary>
    public bool IsChecked
    {
        get => _isChecked;
        set => RaisePropertyChanged(ref _isChecked, value);
    }

    public CheckableOwner(CarOwnerVM carOwnerVM, bool isChecked)
    {
        CarOwnerVM = carOwnerVM;
        IsChecked = isChecked;
    }
}

/// <summary>
/// Wraps a car brand model with a checked state for the multi-select window.
/// </summary>
internal class CheckableBrandModel : ViewModelBase
{
    private CarModelVM _carModelVM;
    private bool _isChecked;

    /// <summary>
    /// Вьюмодель модели машины.
    /// </summary>
    public CarModelVM CarModelVM
    {
        get => _carModelVM;
        set => RaisePropertyChanged(ref _carModelVM, value);
    }

    /// <summary>
    /// Помечен / выделен ли элемент списка в окне множественного выбора
    /// </summary>
    public bool IsChecked
    {
        get => _isChecked;
        set => RaisePropertyChanged(ref _isChecked, value);
    }

    public CheckableBrandModel(CarModelVM carModelVM, bool isChecked)
    {
        CarModelVM = carModelVM;
        IsChecked = isChecked;
    }
}
