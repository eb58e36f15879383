/*
 * GET requests for the full country list or for one country by its code.
 */
using TelreRex.EntityCatalog.SDK.Models;

namespace TelreRex.EntityCatalog.SDK.Requests.Countries;

public sealed class ListCountriesApiRequest : RequestBase<IReadOnlyCollection<CountryResponse>>
{
    public ListCountriesApiRequest()
        : base(HttpMethod.Get, "countries")
    {
    }
}

public sealed class GetCountryApiRequest : RequestBase<CountryResponse>
{
    /// <summary>
    /// EscapeDataString percent-encodes the code, so a space becomes %20 and a slash becomes %2F
    /// instead of adding a path segment.
    /// </summary>
    public GetCountryApiRequest(string code)
        : base(HttpMethod.Get, $"countries/{Uri.EscapeDataString(code)}")
    {
    }
}
