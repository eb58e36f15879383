using ConfigGUI.Model;

namespace ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;

/// <summary>
/// Элемент списка детекторов внешнего источника.
/// </summary>
public sealed class ExternalSourceDetectorItemViewModel : NotifyObject
{
    /// <summary>
    /// An item is saved only when both IsEnabled and IsChecked are true; IsEnabled comes from the
    /// source's own detector state.
    /// </summary>
    private bool _isChecked;
    private bool _isEnabled;

    /// <summary>
    /// Технический тип SOKOL-детектора.
    /// </summary>
    public required string Name { get; init; }

    /// <summary>
    /// Человекочитаемое имя детектора.
    /// </summary>
    public required string DisplayName { get; init; }

    /// <summary>
    /// Имя детектора в формате сохраняемых SOKOL-настроек.
    /// </summary>
    public required string DetectorNameToSave { get; init; }

    /// <summary>
    /// Флаг выбора детектора.
    /// </summary>
    public bool IsChecked
    {
        get => _isChecked;
        set => RaisePropertyChanged(ref _isChecked, value);
    }

    /// <summary>
    /// Признак доступности детектора.
    /// </summary>
    public bool IsEnabled
    {
        get => _isEnabled;
        set => RaisePropertyChanged(ref _isEnabled, value);
    }
}
