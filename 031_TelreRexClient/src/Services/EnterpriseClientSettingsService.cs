/*
 * Exposes the enterprise server's per-user profile storage as a client settings service by
 * forwarding every call to the UsersProfilesApi of an injected EnterpriseServiceHttp. Profiles are
 * named byte blobs: names can be listed, and one profile can be fetched, saved or deleted. The
 * API's result objects are passed back to the caller unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.SDK;
using TelreRex.Enterprise.SDK.API;

namespace TelreRex.Client.Services;

public sealed class EnterpriseClientSettingsService : IEnterpriseClientSettingsService, IDisposable
{
    private readonly EnterpriseServiceHttp _enterpriseServiceHttp;

    /// <summary>
    /// Read through the wrapper on every call rather than being cached in a field.
    /// </summary>
    private UsersProfilesApi Api => _enterpriseServiceHttp.UsersProfilesApi;

    public EnterpriseClientSettingsService(EnterpriseServiceHttp enterpriseServiceHttp)
    {
        _enterpriseServiceHttp = enterpriseServiceHttp;
    }

    public void Dispose()
    {
        // Disposes the injected connection, so this service owns it, and any other holder of the
        // same instance loses it too.
        _enterpriseServiceHttp.Dispose();
    }

    public Task<Enterprise.SDK.Core.WebRequiredResult<string[]>> GetProfilesNamesAsync(
        CancellationToken cancellationToken)
    {
        return Api.GetProfilesNamesAsync(cancellationToken);
    }

    public Task<Enterprise.SDK.Core.WebOperationResult> DeleteProfileAsync(string profile,
        CancellationToken cancellationToken)
    {
        return Api.DeleteProfileAsync(profile, cancellationToken);
    }

    public Task<Enterprise.SDK.Core.WebOperationResult> SaveProfileAsync(string profile, byte[] data,
        CancellationToken cancellationToken)
    {
        return Api.SaveProfileAsync(profile, data, cancellationToken);
    }

    public Task<Enterprise.SDK.Core.WebRequiredResult<byte[]>> GetProfileAsync(string profile,
        CancellationToken cancellationToken)
    {
        return Api.GetProfileAsync(profile, cancellationToken);
    }
}
