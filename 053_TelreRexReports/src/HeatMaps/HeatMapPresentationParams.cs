using TelreRex.Client.SDK;
using TelreRex.Reports.HeatMaps.Resources;

namespace TelreRex.Reports.HeatMaps;

/// <summary>
/// How heat maps are shown, shared by the heat-map report and each channel's report while the
/// client runs: the channel panel's state, colour scheme, heat-map opacity, intensity and legend.
/// </summary>
public class HeatMapPresentationParams : NotifyObject
{
    private bool _isPanelExpanded = true;
    private ColorScheme _selectedColorScheme;
    private double _heatMapOpacity = 0.5;
    private float _intensityFactor;
    private bool _isLegendVisible = true;

    public bool IsPanelExpanded
    {
        get => _isPanelExpanded;
        set => SetProperty(ref _isPanelExpanded, value);
    }

    public ColorScheme SelectedColorScheme
    {
        get => _selectedColorScheme;
        set => SetProperty(ref _selectedColorScheme, value);
    }

    public double HeatMapOpacity
    {
        get => _heatMapOpacity;
        set => SetProperty(ref _heatMapOpacity, value);
    }

    public float IntensityFactor
    {
        get => _intensityFactor;
        set => SetProperty(ref _intensityFactor, value);
    }

    public bool IsLegendVisible
    {
        get => _isLegendVisible;
        set => SetProperty(ref _isLegendVisible, value);
    }
}
