/*
 * Exposes a remote service's user-profile calls: list profile names, read one profile as bytes,
 * save a profile by name and delete it by name. Every method builds its URI through the inherited
 * GetUri, adding the profile name where one applies, and hands that URI to the shared internal
 * HTTP client.
 */
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API;

public class UsersProfilesApi : BaseApi
{
    internal UsersProfilesApi(HttpClientInternal httpClientInternal, Uri address)
        : base(httpClientInternal, address, "UsersProfiles")
    {
    }

    public Task<WebRequiredResult<string[]>> GetProfilesNamesAsync(CancellationToken cancellationToken)
    {
        var uri = GetUri();

        return _httpClientInternal.GetRequiredAsync<string[]>(uri, cancellationToken);
    }

    public Task<WebRequiredResult<byte[]>> GetProfileAsync(string profile, CancellationToken cancellationToken)
    {
        var uri = GetUri(profile);

        return _httpClientInternal.GetRequiredAsync<byte[]>(uri, cancellationToken);
    }

    public Task<WebOperationResult> SaveProfileAsync(string profileName, byte[] data, CancellationToken cancellationToken)
    {
        var uri = GetUri(profileName);

        // Profile bytes travel as a Base64 string inside AddProfileRequest; for example, bytes 1,
        // 2, 3 become "AQID".
        return _httpClientInternal.PutAsync(uri, new AddProfileRequest(Convert.ToBase64String(data)),
            cancellationToken);
    }

    public Task<WebOperationResult> DeleteProfileAsync(string profileName, CancellationToken cancellationToken)
    {
        var uri = GetUri(profileName);

        return _httpClientInternal.DeleteAsync(uri, cancellationToken);
    }

    public record AddProfileRequest(string Base64Data);
}
