/*
 * Async create, update and delete of car colors. Create and update return a CarColor or null, and
 * delete returns a bool.
 */
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.Base;

public interface IHttpColorUploader
{
    Task<CarColor?> UploadAsync(AddCarColor addCarColor, CancellationToken cancellationToken);
    Task<CarColor?> UpdateAsync(ModifyCarColor carColor, CancellationToken cancellationToken); 
    Task<bool> DeleteAsync(DeleteRequest deleteCarColor, CancellationToken cancellationToken);
}
