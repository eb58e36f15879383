/*
 * Async upload, edit, delete and restore of person records, each returning a status object.
 * EditAsync takes an optional withPhoto flag, which is false by default.
 */
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.Base;

public interface IPersonUploader
{
    Task<IUploadStatus> UploadAsync(PersonData person, CancellationToken cancellationToken);
    Task<IUploadStatus> EditAsync(PersonData person, CancellationToken cancellationToken, bool withPhoto=false);
    Task<IDeleteStatus> DeleteAsync(PersonData request, CancellationToken cancellationToken);
    Task<IRestoreStatus> RestoreAsync(PersonData request, CancellationToken cancellationToken);
}
