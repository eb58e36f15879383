/*
 * Parking-group view model that only ever uses the base parameterless constructor.
 */
namespace ConfigGUI.ViewModel.CarStorageViewModels;

public class DefaultParkingGroupVM : ParkingGroupVM
{
    public DefaultParkingGroupVM()
        : base()
    {
    }
}
