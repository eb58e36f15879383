/*
 * Shared base for zoom modes: holds the required zoom position, a selection flag that raises
 * change notifications, and forwards the square-mode requirement to the position.
 */
using System;
using System.ComponentModel;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels;

public abstract class DigitalZoomModeBase : NotifyObject, IDigitalZoomMode, INotifyPropertyChanged
{
    public abstract string Name { get; }
    public abstract bool IsVirtualPtzAvailable { get; }

    private bool _isSelected;

    public bool IsSelected
    {
        get => _isSelected;
        // CellDigitalZoom sets this flag when switching modes.
        set => SetProperty(ref _isSelected, value);
    }

    public bool IsSquareModeRequired => Position.IsSquareModeRequired;
    public IZoomPosition Position { get; }

    protected DigitalZoomModeBase(IZoomPosition position)
    {
        Position = position ?? throw new ArgumentNullException(nameof(position));
    }
}
