/*
 * Requests to list, get, create, update, delete and search divisions. Each fixes its method and
 * path. Create, update and search send their request object as JSON, and the reads return
 * DivisionResponse data.
 */
using TelreRex.EntityCatalog.SDK.Models;
using System.Net.Http;

namespace TelreRex.EntityCatalog.SDK.Requests.Divisions;

public sealed class ListDivisionsApiRequest : RequestBase<IReadOnlyCollection<DivisionResponse>>
{
    public ListDivisionsApiRequest()
        : base(HttpMethod.Get, "divisions")
    {
    }
}

public sealed class GetDivisionApiRequest : RequestBase<DivisionResponse>
{
    /// <summary>
    /// A plain {id} gives the same hyphenated D form that the auto requests write explicitly, so
    /// both produce paths such as divisions/3f2504e0-4f89-11d3-9a0c-0305e82c3301.
    /// </summary>
    public GetDivisionApiRequest(Guid id)
        : base(HttpMethod.Get, $"divisions/{id}")
    {
    }
}

public sealed class CreateDivisionApiRequest : JsonRequest<CreateDivisionRequest, DivisionResponse>
{
    public CreateDivisionApiRequest(CreateDivisionRequest request)
        : base(HttpMethod.Post, "divisions", request)
    {
    }
}

public sealed class UpdateDivisionApiRequest : JsonRequest<UpdateDivisionRequest, DivisionResponse>
{
    public UpdateDivisionApiRequest(Guid id, UpdateDivisionRequest request)
        : base(HttpMethod.Patch, $"divisions/{id}", request)
    {
    }
}

public sealed class DeleteDivisionApiRequest : RequestBase
{
    public DeleteDivisionApiRequest(Guid id)
        : base(HttpMethod.Delete, $"divisions/{id}")
    {
    }
}

public sealed class SearchDivisionsApiRequest
    : JsonRequest<SearchDivisionsRequest, IReadOnlyCollection<DivisionResponse>>
{
    /// <summary>
    /// Omitting the request searches with a null NamedSearchFilter and no paging arguments, and the
    /// results come back as a plain collection.
    /// </summary>
    public SearchDivisionsApiRequest(SearchDivisionsRequest? request = null)
        : base(
            HttpMethod.Post,
            "divisions/search",
            request ?? new SearchDivisionsRequest((NamedSearchFilter?)null))
    {
    }
}
