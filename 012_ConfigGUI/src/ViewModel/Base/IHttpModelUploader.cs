/*
 * Async create, update and delete of car models. Create and update return a CarBrandModel or null,
 * and delete returns a bool.
 */
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.Base;

public interface IHttpModelUploader
{
    Task<CarBrandModel?> UploadAsync(AddCarModel addCarModel, CancellationToken cancellationToken);
    Task<CarBrandModel?> UpdateAsync(ModifyCarBrandModel carModel, CancellationToken cancellationToken); 
    Task<bool> DeleteAsync(DeleteRequest deleteCarModelRequest, CancellationToken cancellationToken);
}
