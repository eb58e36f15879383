/*
 * Keeps a volume as cubic millimetres in Millimeters and mirrors it in Value, expressed in
 * SelectedVolumeUnit. Changing the unit recomputes Value from Millimeters, and changing Value
 * recomputes Millimeters, the figure the detector receives. Example: Millimeters 2000000 with Li
 * gives Value 2, and typing 5 with Sm3 gives Millimeters 5000.
 */
using System;
using ConfigGUI.ViewModel;

namespace ConfigGUI.ViewModel;

public class VolumeUnitViewModel : UnitBaseVM
{
    private VolumeUnit _selectedVolumeUnit;
    public VolumeUnit SelectedVolumeUnit
    {
        get => _selectedVolumeUnit;
        set => this.RaisePropertyChanged(ref _selectedVolumeUnit, value, nameof(SelectedVolumeUnit));
    }

    private float _millimeters;
    public float Millimeters
    {
        get => _millimeters;
        set => this.RaisePropertyChanged(ref _millimeters, value, nameof(Millimeters));
    }

    /// <summary>
    /// A null value starts at 0, and SetValue then derives the displayed Value in the given unit.
    /// </summary>
    public VolumeUnitViewModel(float? value, VolumeUnit volumeUnit = VolumeUnit.Mm3)
    {
        _selectedVolumeUnit = volumeUnit;
        _millimeters = value ?? 0;
        SetValue();
    }

    /// <summary>
    /// Factors are Sm3 ×1000, Li ×1000000 and M3 ×1000000000; an unknown unit throws
    /// ArgumentOutOfRangeException, as in SetValue.
    /// </summary>
    public void SetMillimeters()
    {
        switch (SelectedVolumeUnit)
        {
            case VolumeUnit.Mm3:
                Millimeters = Value;
                break;
            case VolumeUnit.Sm3:
                Millimeters = Value * 1000.0f;
                break;
            case VolumeUnit.Li:
                Millimeters = Value * 1000000.0f;
                break;
            case VolumeUnit.M3:
                Millimeters = Value * 1000000000.0f;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(SelectedVolumeUnit), SelectedVolumeUnit, null);
        }
    }

    public void SetValue()
    {
        switch (SelectedVolumeUnit)
        {
            case VolumeUnit.Mm3:
                Value = Millimeters;
                break;
            case VolumeUnit.Sm3:
                Value = Millimeters / 1000.0f;
                break;
            case VolumeUnit.Li:
                Value = Millimeters / 1000000.0f;
                break;
            case VolumeUnit.M3:
                Value = Millimeters / 1000000000.0f;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(SelectedVolumeUnit), SelectedVolumeUnit, null);
        }
    }

    /// <summary>
    /// A unit change sets Value, which runs SetMillimeters if Value's setter notifies. That only
    /// writes Millimeters, which neither branch handles, so the updates cannot loop.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(SelectedVolumeUnit))
        {
            SetValue();
        }

        if (propertyName == nameof(Value))
        {
            SetMillimeters();
        }
    }
}
