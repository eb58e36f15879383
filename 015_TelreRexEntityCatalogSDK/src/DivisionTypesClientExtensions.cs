using TelreRex.EntityCatalog.SDK.Models;
using TelreRex.EntityCatalog.SDK.Requests;
using TelreRex.EntityCatalog.SDK.Requests.DivisionTypes;
using System.Collections.Generic;
using System.Threading;

namespace TelreRex.EntityCatalog.SDK;

/// <summary>
/// Extension methods for the Division Types resource.
/// </summary>
public static class DivisionTypesClientExtensions
{
    /// <summary>
    /// Gets all division types.
    /// </summary>
    /// <returns>All division types</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<IReadOnlyCollection<DivisionTypeResponse>> ListDivisionTypesAsync(
        this IEntityCatalogClient client,CancellationToken cancellationToken = default)
    {
        // Division types can only be listed through this client; no get, create, update or delete
        // call is offered for them.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new ListDivisionTypesApiRequest(), cancellationToken);
    }

}
