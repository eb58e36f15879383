/*
 * Async single add, batch add, edit and delete of cars. The add and edit calls return car
 * properties or null, and delete returns an IDeleteStatus instead of a bool.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.Base;

public interface IHttpCarUploader
{
    Task<GetCarProperties?> UploadAsync(CarAddInfo carInfo, CancellationToken cancellationToken);
    Task<IReadOnlyList<GetCarProperties>?> UploadAsync(IReadOnlyList<CarAddInfo> carInfo, CancellationToken cancellationToken);
    Task<GetCarProperties?> UpdateAsync(CarEditInfo carInfo, CancellationToken cancellationToken);
    Task<IDeleteStatus> DeleteAsync(DeleteRequest deleteCarRequest, CancellationToken cancellationToken);
}
