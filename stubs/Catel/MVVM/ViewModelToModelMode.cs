// Stands in for Catel's Catel.MVVM.ViewModelToModelMode, with the values that the callers name:
// TwoWay copies both ways; the others copy the model's value to the view model only (Direct keeps
// the model's instance itself).
namespace Catel.MVVM;

public enum ViewModelToModelMode
{
    TwoWay,
    OneWay,
    OneWayToViewModel,
    Get,
    Direct
}
