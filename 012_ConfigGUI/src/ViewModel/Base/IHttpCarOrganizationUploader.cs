/*
 * Async create, update and delete of car organizations. Create and update return a CarOrganization
 * or null, and delete reports success as a bool.
 */
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.Base;

public interface IHttpCarOrganizationUploader
{
    Task<CarOrganization?> UploadAsync(AddCarOrganization addCarOrganization, CancellationToken cancellationToken);
    Task<CarOrganization?> UpdateAsync(ModifyCarOrganization carOrganization, CancellationToken cancellationToken); 
    Task<bool> DeleteAsync(DeleteRequest deleteCarOrganizationRequest, CancellationToken cancellationToken);
}
