/*
 * Async create, update, delete and listing of parking groups. Create and update return a
 * ParkingGroup or null, delete returns a bool, and the returned list may itself be null.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.Base;

public interface IParkingGroupManipulation
{
    Task<ParkingGroup?> UploadAsync(AddParkingGroup addParkingGroup, CancellationToken cancellationToken);
    Task<ParkingGroup?> UpdateAsync(ModifyParkingGroup parkingGroup, CancellationToken cancellationToken); 
    Task<bool> DeleteAsync(DeleteRequest deleteParkingGroupRequest, CancellationToken cancellationToken);
    Task<IReadOnlyList<ParkingGroup>?> GetGroupsAsync(CancellationToken cancellationToken);
}
