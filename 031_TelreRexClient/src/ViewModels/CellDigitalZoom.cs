/*
 * Keeps the digital zoom modes a video cell can use and routes zoom and pan commands to the
 * selected mode's position. Pan zoom always sits at index 0; SetRatio adds the three fisheye modes
 * when the ratio is exactly 1 and removes them otherwise. Each mode's position comes from the cell
 * by its name key, and a zoom name saved on the cell is restored once when a matching fisheye mode
 * appears. FieldOfViewChanged is raised when the selected position's View changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels;

public class CellDigitalZoom : NotifyObject, IDisposable
{
    private VideoCell Cell { get; }
    public ObservableCollection<IDigitalZoomMode> PossibleZoomModes { get; }
    public Command<IDigitalZoomMode> SelectZoomModeCommand { get; }
    public Command<Point> ZoomIn { get; }
    public Command<Point> ZoomOut { get; }
    public Command<(Point point, double delta)> Zoom { get; }
    public Command<Vector> Pan { get; }

    /// <summary>
    /// Saved zoom name still waiting to be restored; cleared once restored or when a mode is picked
    /// through the command.
    /// </summary>
    private string? _oldSelection;
    private bool _isCurrentlyFisheye;

    private IDigitalZoomMode? _selectedZoomMode;

    public IDigitalZoomMode? SelectedZoomMode
    {
        get => _selectedZoomMode;
        private set => SetProperty(ref _selectedZoomMode, value);
    }

    public bool IsVirtualPtzAvailable => SelectedZoomMode?.IsVirtualPtzAvailable ?? false;
    public IZoomPosition? CurrentPosition => SelectedZoomMode?.Position;
    public event EventHandler? FieldOfViewChanged;

    private bool _isActive;

    public bool IsActive
    {
        get => _isActive;
        set => SetProperty(ref _isActive, value);
    }

    public CellDigitalZoom(VideoCell cell)
    {
        Cell = cell ?? throw new ArgumentNullException(nameof(cell));

        IsActive = false;

        var panZoom = new PanZoomMode(cell.GetPosition("digital_zoom"));
        PossibleZoomModes = new ObservableCollection<IDigitalZoomMode>
        {
            panZoom
        };
        // A saved pan zoom selection is dropped, since pan zoom is selected right below anyway.
        _oldSelection = Cell.GetSelectedZoom();
        if (_oldSelection == GetZoomName(panZoom))
        {
            _oldSelection = null;
        }

        SelectDigitalZoomMode(panZoom);

        SelectZoomModeCommand = new Command<IDigitalZoomMode>(mode =>
        {
            SelectDigitalZoomMode(mode);
            // Persists the choice and cancels any pending restore, so a later SetRatio(1) won't
            // override it.
            Cell.SetLastActiveZoom(GetZoomName(mode));
            _oldSelection = null;
        });
        // ZoomIn and ZoomOut pass an infinite delta straight to ZoomAt; Zoom passes the caller's
        // delta instead.
        ZoomIn = new Command<Point>(p =>
        {
            CurrentPosition?.ZoomAt(double.PositiveInfinity, p.X, p.Y);
        });
        ZoomOut = new Command<Point>(p =>
        {
            CurrentPosition?.ZoomAt(double.NegativeInfinity, p.X, p.Y);
        });
        Zoom = new Command<(Point point, double delta)>(t =>
        {
            CurrentPosition?.ZoomAt(t.delta, t.point.X, t.point.Y);
        });
        Pan = new Command<Vector>(v =>
        {
            CurrentPosition?.Move(v.X, v.Y);
        });
    }

    /// <summary>
    /// Names match the keys used with Cell.GetPosition and the saved zoom name; any other mode type
    /// gives null.
    /// </summary>
    private static string? GetZoomName(IDigitalZoomMode mode)
        => mode switch
        {
            PanZoomMode _ => "digital_zoom",
            FisheyeVirtualPanTiltZoomMode _ => "fisheye_vptz",
            FisheyePanoZoomMode _ => "fisheye_pano",
            FisheyeDoublePanoZoomMode _ => "fisheye_pano2",
            _ => null,
        };

    public SizeD GetScaleFactor()
    {
        // With no mode selected the scale is 1 by 1.
        return CurrentPosition?.GetScaleFactor() ?? new SizeD(1, 1);
    }

    private void ZoomPosition_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(IZoomPosition.View):
                OnFieldOfViewChanged();
                break;
        }
    }

    private void SelectDigitalZoomMode(IDigitalZoomMode mode)
    {
        // Clears every mode's flag, then sets this one; the listener moves only if the mode wasn't
        // already selected, so reselecting the current mode changes nothing else.
        var oldSelected = mode.IsSelected;
        foreach (var m in PossibleZoomModes)
        {
            m.IsSelected = false;
        }

        mode.IsSelected = true;
        if (!oldSelected)
        {
            OnNewZoomModeSelected(mode);
        }
    }

    /// <summary>
    /// Moves the View listener from the old position to the new one; Dispose passes null to detach
    /// it.
    /// </summary>
    private void OnNewZoomModeSelected(IDigitalZoomMode? newValue)
    {
        var oldValue = SelectedZoomMode;
        SelectedZoomMode = newValue;
        if (oldValue is not null)
        {
            oldValue.Position.PropertyChanged -= ZoomPosition_PropertyChanged;
        }

        if (newValue is not null)
        {
            newValue.Position.PropertyChanged += ZoomPosition_PropertyChanged;
        }

        OnPropertyChanged(nameof(IsVirtualPtzAvailable));
        OnPropertyChanged(nameof(CurrentPosition));
    }

    public void SetRatio(double ratio)
    {
        // Example: a saved fisheye_pano name with ratio 1 adds three modes; index 1 doesn't match,
        // index 2 does and is selected, clearing the saved name. The loop starts at 1 to skip pan
        // zoom.
        if (ratio == 1)
        {
            if (!_isCurrentlyFisheye)
            {
                PossibleZoomModes.Add(new FisheyeVirtualPanTiltZoomMode(Cell.GetPosition("fisheye_vptz")));
                PossibleZoomModes.Add(new FisheyePanoZoomMode(Cell.GetPosition("fisheye_pano")));
                PossibleZoomModes.Add(new FisheyeDoublePanoZoomMode(Cell.GetPosition("fisheye_pano2")));
                _isCurrentlyFisheye = true;
                for (var i = 1; i < PossibleZoomModes.Count; i++)
                {
                    var mode = PossibleZoomModes[i];
                    if (_oldSelection == GetZoomName(mode))
                    {
                        SelectDigitalZoomMode(mode);
                        _oldSelection = null;
                    }
                }
            }
        }
        else if (_isCurrentlyFisheye)
        {
            var wasSelected = false;
            // Walks backward so RemoveAt doesn't shift entries not yet checked; pan zoom isn't a
            // FisheyeZoomMode and stays at index 0.
            for (var i = PossibleZoomModes.Count - 1; i >= 0; i--)
            {
                if (PossibleZoomModes[i] is FisheyeZoomMode)
                {
                    wasSelected |= PossibleZoomModes[i].IsSelected;
                    PossibleZoomModes.RemoveAt(i);
                }
            }

            _isCurrentlyFisheye = false;
            // If a removed mode held the selection, fall back to pan zoom.
            if (wasSelected)
            {
                SelectDigitalZoomMode(PossibleZoomModes[0]);
            }
        }
    }

    public void SwitchActive()
    {
        IsActive = !IsActive;
    }

    public void Dispose()
    {
        OnNewZoomModeSelected(null);
    }

    private void OnFieldOfViewChanged()
    {
        FieldOfViewChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Pan zoom uses the full width; every other mode uses the shorter side, so 1920 by 1080 gives
    /// 1080.
    /// </summary>
    public int GetEffectiveFrameSize(int width, int height)
    {
        return SelectedZoomMode == PossibleZoomModes[0]
            ? width
            : Math.Min(width, height);
    }
}
