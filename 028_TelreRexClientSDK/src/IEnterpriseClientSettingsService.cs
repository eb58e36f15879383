/*
 * Stores named client-settings profiles on the server as byte arrays: save, list the names, load
 * and delete. Each call is async with cancellation. Writes return a WebOperationResult and reads
 * return a WebRequiredResult.
 */
namespace TelreRex.Client.SDK;

using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.SDK.Core;

public interface IEnterpriseClientSettingsService: IDisposable
{
    Task<WebOperationResult> SaveProfileAsync(string profile, byte[] data, CancellationToken cancellationToken);
    Task<WebRequiredResult<string[]>> GetProfilesNamesAsync(CancellationToken cancellationToken);
    Task<WebOperationResult> DeleteProfileAsync(string profile, CancellationToken cancellationToken);
    Task<WebRequiredResult<byte[]>> GetProfileAsync(string profile, CancellationToken cancellationToken);
}
