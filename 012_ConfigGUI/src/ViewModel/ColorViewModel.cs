/*
 * Represents one color entry and relays its UI commands to callbacks supplied by its owner. The
 * two toggle commands call the start or stop callback, passing false for a normal pick and true
 * for a popup pick. PickColorCommand sets Color, which calls the change callback only when the
 * value actually changes. RemoveCommand hands its own command parameter straight to the remove
 * callback.
 */
using Config.GUI.Helpers.Wpf;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using RendaTra;
using System;
using System.Windows.Input;
using System.Windows.Media;

namespace ConfigGUI.ViewModel;

public class ColorViewModel : EditChannelModules.NotifyObject
{
    private Color _color;
    private bool _canPickColor;
    private bool _canPickPopupColor;

    private RelayCommand _cancelPickCommand;

    private readonly Action<ColorViewModel, bool> _startColorPick;
    private readonly Action<ColorViewModel, bool> _stopColorPick;
    private readonly Action<ColorViewModel> _onColorChanged;

    public Color Color
    {
        get => _color;
        set
        {
            // The change callback runs only when RaisePropertyChanged reports that the stored
            // value changed, so setting the same color again does nothing.
            if (RaisePropertyChanged(ref _color, value))
                _onColorChanged.Invoke(this);
        }
    }

    public bool CanPickColor
    {
        get => _canPickColor;
        set => RaisePropertyChanged(ref _canPickColor, value);
    }

    public bool CanPickPopupColor
    {
        get => _canPickPopupColor;
        set => RaisePropertyChanged(ref _canPickPopupColor, value);
    }

    public RelayCommand CancelPickCommand
    {
        get => _cancelPickCommand;
        set => RaisePropertyChanged(ref _cancelPickCommand, value);
    }

    public ICommand CanColorPickChangedCommand { get; }
    public ICommand CanColorPickPopupChangedCommand { get; }

    public ICommand PickColorCommand { get; }

    public ICommand RemoveCommand { get; }

    /// <summary>
    /// The color is written to the field directly, so the change callback does not run during
    /// construction. Both pick flags start true.
    /// </summary>
    public ColorViewModel(System.Drawing.Color color, Action<ColorViewModel, bool> startColorPick, Action<ColorViewModel, bool> stopColorPick, Action<ColorViewModel> remove, Action<ColorViewModel> onColorChanged)
    {
        _color = ColorHelper.DrawingToMediaColor(color);

        _startColorPick = startColorPick;
        _stopColorPick = stopColorPick;
        _onColorChanged = onColorChanged;

        CanPickColor = true;
        CanPickPopupColor = true;

        CanColorPickChangedCommand = new CommandWithOneParameterHandler<bool>(CanColorPickChanged);
        CanColorPickPopupChangedCommand = new CommandWithOneParameterHandler<bool>(CanColorPickPopupChanged);

        PickColorCommand = new CommandWithOneParameterHandler<Color>(PickColor);
        // The remove callback is not stored. The command's parameter, not this instance, decides
        // which entry is removed.
        RemoveCommand = new CommandWithOneParameterHandler<ColorViewModel>(remove);
    }

    private void PickColor(System.Windows.Media.Color color)
    {
        Color = color;
    }

    /// <summary>
    /// A true argument starts a normal pick on the owner and false stops it;
    /// CanColorPickPopupChanged does the same with the popup flag set.
    /// </summary>
    private void CanColorPickChanged(bool canColorPick)
    {
        if (canColorPick)
            _startColorPick.Invoke(this, false);
        else
            _stopColorPick.Invoke(this, false);
    }
    private void CanColorPickPopupChanged(bool canColorPick)
    {
        if (canColorPick)
            _startColorPick.Invoke(this, true);
        else
            _stopColorPick.Invoke(this, true);
    }
}
