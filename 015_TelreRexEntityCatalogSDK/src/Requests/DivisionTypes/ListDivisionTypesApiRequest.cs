/*
 * GET request to division_types with no parameters, answered with a collection of
 * DivisionTypeResponse.
 */
using TelreRex.EntityCatalog.SDK.Models;
using System.Net.Http;

namespace TelreRex.EntityCatalog.SDK.Requests.DivisionTypes;

public sealed class ListDivisionTypesApiRequest : RequestBase<IReadOnlyCollection<DivisionTypeResponse>>
{
    public ListDivisionTypesApiRequest()
        : base(HttpMethod.Get, "division_types")
    {
    }
}
