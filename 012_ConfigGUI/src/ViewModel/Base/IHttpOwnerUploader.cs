/*
 * Async create, update and delete of car owners. Create and update return a CarOwner or null, and
 * delete returns a bool.
 */
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.Base;

public interface IHttpOwnerUploader
{
    Task<CarOwner?> UploadAsync(AddCarOwner addCarOwner, CancellationToken cancellationToken);
    Task<CarOwner?> UpdateAsync(ModifyCarOwner updatedCarOwner, CancellationToken cancellationToken); 
    Task<bool> DeleteAsync(DeleteRequest deleteCarOwnerRequest, CancellationToken cancellationToken);
}
