/*
 * Keeps an area as square millimetres in Millimeters and mirrors it in Value, expressed in
 * SelectedAreaUnit. Changing the unit recomputes Value from Millimeters, and changing Value
 * recomputes Millimeters, which stays the figure the detector receives. Example: Millimeters 25000
 * with Dcm2 gives Value 2.5, and typing 3 then gives Millimeters 30000.
 */
using System;
using ConfigGUI.ViewModel;

namespace ConfigGUI.ViewModel;

public class AreaUnitViewModel : UnitBaseVM
{
    private AreaUnit _selectedAreaUnit;
    public AreaUnit SelectedAreaUnit
    {
        get => _selectedAreaUnit;
        set => this.RaisePropertyChanged(ref _selectedAreaUnit, value, nameof(SelectedAreaUnit));
    }

    private float _millimeters;
    public float Millimeters
    {
        get => _millimeters;
        set => this.RaisePropertyChanged(ref _millimeters, value, nameof(Millimeters));
    }

    /// <summary>
    /// A null value starts at 0, and SetValue derives the displayed Value in the given unit.
    /// </summary>
    public AreaUnitViewModel(float? value, AreaUnit areaUnit = AreaUnit.Mm2)
    {
        _selectedAreaUnit = areaUnit;
        _millimeters = value ?? 0;
        SetValue();
    }

    /// <summary>
    /// Factors are Sm2 ×100, Dcm2 ×10000 and M2 ×1000000; an unknown unit throws
    /// ArgumentOutOfRangeException, as in SetValue.
    /// </summary>
    public void SetMillimeters()
    {
        switch (SelectedAreaUnit)
        {
            case AreaUnit.Mm2:
                Millimeters = Value;
                break;
            case AreaUnit.Sm2:
                Millimeters = Value * 100.0f;
                break;
            case AreaUnit.Dcm2:
                Millimeters = Value * 10000.0f;
                break;
            case AreaUnit.M2:
                Millimeters = Value * 1000000.0f;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(SelectedAreaUnit), SelectedAreaUnit, null);
        }
    }

    public void SetValue()
    {
        switch (SelectedAreaUnit)
        {
            case AreaUnit.Mm2:
                Value = Millimeters;
                break;
            case AreaUnit.Sm2:
                Value = Millimeters / 100.0f;
                break;
            case AreaUnit.Dcm2:
                Value = Millimeters / 10000.0f;
                break;
            case AreaUnit.M2:
                Value = Millimeters / 1000000.0f;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(SelectedAreaUnit), SelectedAreaUnit, null);
        }
    }

    /// <summary>
    /// A unit change sets Value, which runs SetMillimeters if Value's setter notifies. That only
    /// writes Millimeters, a name neither branch handles, so the chain stops there.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(SelectedAreaUnit))
        {
            SetValue();
        }

        if (propertyName == nameof(Value))
        {
            SetMillimeters();
        }
    }
}
