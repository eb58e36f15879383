/*
 * Requests for the positions resource: list, fetch, JSON create and update, delete and JSON
 * search. Ids use the default Guid format, which is the same hyphenated "D" form. A null search
 * request is replaced by an empty one because JsonRequest rejects a null body.
 */
using System.Net.Http;
using TelreRex.EntityCatalog.SDK.Models;

namespace TelreRex.EntityCatalog.SDK.Requests.Positions;

public sealed class ListPositionsApiRequest()
    : RequestBase<IReadOnlyCollection<PositionResponse>>(HttpMethod.Get, "positions");

public sealed class GetPositionApiRequest(Guid id)
    : RequestBase<PositionResponse>(HttpMethod.Get, $"positions/{id}");

public sealed class CreatePositionApiRequest(CreatePositionRequest request)
    : JsonRequest<CreatePositionRequest, PositionResponse>(HttpMethod.Post, "positions", request);

public sealed class UpdatePositionApiRequest(Guid id, UpdatePositionRequest request)
    : JsonRequest<UpdatePositionRequest, PositionResponse>(HttpMethod.Patch, $"positions/{id}", request);

public sealed class DeletePositionApiRequest(Guid id)
    : RequestBase(HttpMethod.Delete, $"positions/{id}");

public sealed class SearchPositionsApiRequest(SearchPositionsRequest? request = null)
    : JsonRequest<SearchPositionsRequest, IReadOnlyCollection<PositionResponse>>(
        HttpMethod.Post,
        "positions/search",
        request ?? new SearchPositionsRequest());
