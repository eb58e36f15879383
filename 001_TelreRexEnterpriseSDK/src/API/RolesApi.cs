using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK.Core;
using static TelreRex.Enterprise.SDK.Models.LocalSecurityApi;

namespace TelreRex.Enterprise.SDK.API;

/// <summary>
/// Roles of the server: sets of rights given to users; the notifications hub pushes their changes.
/// </summary>
public class RolesApi : BaseApi
{
    internal RolesApi(HttpClientInternal httpClientInternal, Uri address)
        : base(httpClientInternal, address, "Roles")
    {
    }

    public record RoleLocalSecurity(RoleId Id, string Name, LocalSecurity LocalSecurity);
}
