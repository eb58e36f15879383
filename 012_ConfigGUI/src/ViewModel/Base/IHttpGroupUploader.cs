/*
 * Async create, update and delete of car groups. Create and update return a CarGroup or null, and
 * delete returns a bool.
 */
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.Base;

public interface IHttpGroupUploader
{
    Task<CarGroup?> UploadAsync(AddCarGroup addCarGroup, CancellationToken cancellationToken);
    Task<CarGroup?> UpdateAsync(ModifyCarGroup carGroup, CancellationToken cancellationToken); 
    Task<bool> DeleteAsync(DeleteRequest deleteCarGroupRequest, CancellationToken cancellationToken);
}
