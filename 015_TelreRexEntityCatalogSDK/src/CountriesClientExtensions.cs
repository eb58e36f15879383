using TelreRex.EntityCatalog.SDK.Models;
using TelreRex.EntityCatalog.SDK.Requests;
using TelreRex.EntityCatalog.SDK.Requests.Countries;
using System.Collections.Generic;
using System.Threading;

namespace TelreRex.EntityCatalog.SDK;

/// <summary>
/// Extension methods for the Countries resource.
/// </summary>
public static class CountriesClientExtensions
{
    /// <summary>
    /// Gets all countries.
    /// </summary>
    /// <returns>All countries</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<IReadOnlyCollection<CountryResponse>> ListCountriesAsync(
        this IEntityCatalogClient client,CancellationToken cancellationToken = default)
    {
        // Listing countries takes no filters or paging and returns the whole collection at once.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new ListCountriesApiRequest(), cancellationToken);
    }

    /// <summary>
    /// Gets a specific country by ISO 3166-1 alpha-2 code.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <param name="code">2-letter ISO country code</param>
    /// <returns>The requested country</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<CountryResponse> GetCountryAsync(
        this IEntityCatalogClient client,
        string code, CancellationToken cancellationToken = default)
    {
        // The code is passed as given; no length or case check happens on the client side, so a
        // value that is not two letters is left to the service.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new GetCountryApiRequest(code), cancellationToken);
    }

}
