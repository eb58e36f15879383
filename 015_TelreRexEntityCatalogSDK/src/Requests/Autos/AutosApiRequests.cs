/*
 * Request objects for the auto, auto color and auto model endpoints. Each constructor fixes an
 * HTTP method and a relative path. The base class decides the body: none for RequestBase, the
 * request object as JSON for JsonRequest, or a multipart form for MultipartRequestBase, which the
 * class fills in BuildContent. Auto lists come back paged, while color and model lists come back
 * as plain collections.
 */
using TelreRex.EntityCatalog.SDK.Models;

namespace TelreRex.EntityCatalog.SDK.Requests.Autos;

public sealed class ListAutosApiRequest : RequestBase<PagedResponse<AutoResponse>>
{
    public ListAutosApiRequest(ListAutosOptions? options = null)
        : base(HttpMethod.Get, CreatePath(options))
    {
    }

    /// <summary>
    /// A null options argument falls back to page 1, 20 per page, ordered by number ascending, so
    /// ListAutosApiRequest() asks for the same page as passing those four values explicitly.
    /// </summary>
    private static string CreatePath(ListAutosOptions? options)
    {
        options ??= new ListAutosOptions(1, 20, "number", "asc");

        // Page and PerPage become text through EntityCatalogPath.Format, while OrderBy and Sort
        // are passed as given; the query names page and per_page are fixed here, so renaming the
        // option properties does not change them.
        return EntityCatalogPath.Build(
            "auto",
            ("page", EntityCatalogPath.Format(options.Page)),
            ("per_page", EntityCatalogPath.Format(options.PerPage)),
            ("order_by", options.OrderBy),
            ("sort", options.Sort));
    }
}

public sealed class GetAutoApiRequest : RequestBase<AutoResponse>
{
    /// <summary>
    /// The D format writes the Guid as 32 hex digits in hyphenated groups, e.g.
    /// auto/3f2504e0-4f89-11d3-9a0c-0305e82c3301.
    /// </summary>
    public GetAutoApiRequest(Guid id)
        : base(HttpMethod.Get, $"auto/{id:D}")
    {
    }
}

/// <summary>
/// Only the photo path is passed; DownloadRequestBase takes no method or response type, so how the
/// bytes are returned is left to that base.
/// </summary>
public sealed class GetAutoPhotoApiRequest : DownloadRequestBase
{
    public GetAutoPhotoApiRequest(Guid id)
        : base($"auto/{id:D}/photo")
    {
    }
}

public sealed class CreateAutoApiRequest : MultipartRequestBase<AutoResponse>
{
    /// <summary>
    /// Kept until BuildContent runs, because the multipart body is produced there and not in the
    /// constructor.
    /// </summary>
    private readonly CreateAutoRequest _request;

    public CreateAutoApiRequest(CreateAutoRequest request)
        : base(HttpMethod.Post, "auto")
    {
        _request = request;
    }

    protected override void BuildContent(
        MultipartFormDataContent content,
        System.Text.Json.JsonSerializerOptions jsonOptions)
    {
        // The three ids become text through EntityCatalogPath.Format, the group ids travel as one
        // JSON part serialized with the jsonOptions passed in, and the photo goes as a file part.
        AddString(content, "number", _request.Number);
        AddString(content, "countryCode", _request.CountryCode);
        AddString(content, "modelId", EntityCatalogPath.Format(_request.ModelId));
        AddString(content, "colorId", EntityCatalogPath.Format(_request.ColorId));
        AddString(content, "ownerId", EntityCatalogPath.Format(_request.OwnerId));
        AddJson(content, jsonOptions, "groupIds", _request.GroupIds);
        AddFile(content, "photo", _request.Photo);
    }
}

public sealed class UpdateAutoApiRequest : MultipartRequestBase<AutoResponse>
{
    private readonly UpdateAutoRequest _request;

    /// <summary>
    /// PATCH on the auto's own path, with the same seven form parts as creation, so a field added
    /// to one part list should be added to the other as well.
    /// </summary>
    public UpdateAutoApiRequest(Guid id, UpdateAutoRequest request)
        : base(HttpMethod.Patch, $"auto/{id:D}")
    {
        _request = request;
    }

    protected override void BuildContent(
        MultipartFormDataContent content,
        System.Text.Json.JsonSerializerOptions jsonOptions)
    {
        AddString(content, "number", _request.Number);
        AddString(content, "countryCode", _request.CountryCode);
        AddString(content, "modelId", EntityCatalogPath.Format(_request.ModelId));
        AddString(content, "colorId", EntityCatalogPath.Format(_request.ColorId));
        AddString(content, "ownerId", EntityCatalogPath.Format(_request.OwnerId));
        AddJson(content, jsonOptions, "groupIds", _request.GroupIds);
        AddFile(content, "photo", _request.Photo);
    }
}

/// <summary>
/// This request has no response type parameter, unlike the get, create and update requests.
/// </summary>
public sealed class DeleteAutoApiRequest : RequestBase
{
    public DeleteAutoApiRequest(Guid id)
        : base(HttpMethod.Delete, $"auto/{id:D}")
    {
    }
}

public sealed class SearchAutosApiRequest : JsonRequest<SearchAutosRequest, PagedResponse<AutoResponse>>
{
    /// <summary>
    /// With no request given, it searches with no filter on page 1, 20 per page, ordered by number
    /// ascending, the same as the list call's defaults; the cast gives the null a type, so it binds
    /// to the AutoSearchFilter parameter.
    /// </summary>
    public SearchAutosApiRequest(SearchAutosRequest? request = null)
        : base(
            HttpMethod.Post,
            "auto/search",
            request ?? new SearchAutosRequest((AutoSearchFilter?)null, 1, 20, "number", "asc"))
    {
    }
}

/// <summary>
/// Colors come back as a whole collection rather than a PagedResponse, so this request takes no
/// page arguments.
/// </summary>
public sealed class ListAutoColorsApiRequest : RequestBase<IReadOnlyCollection<AutoColorResponse>>
{
    public ListAutoColorsApiRequest()
        : base(HttpMethod.Get, "auto/colors")
    {
    }
}

public sealed class GetAutoColorApiRequest : RequestBase<AutoColorResponse>
{
    public GetAutoColorApiRequest(Guid id)
        : base(HttpMethod.Get, $"auto/colors/{id:D}")
    {
    }
}

public sealed class CreateAutoColorApiRequest : JsonRequest<CreateAutoColorRequest, AutoColorResponse>
{
    public CreateAutoColorApiRequest(CreateAutoColorRequest request)
        : base(HttpMethod.Post, "auto/colors", request)
    {
    }
}

public sealed class UpdateAutoColorApiRequest : JsonRequest<UpdateAutoColorRequest, AutoColorResponse>
{
    public UpdateAutoColorApiRequest(Guid id, UpdateAutoColorRequest request)
        : base(HttpMethod.Patch, $"auto/colors/{id:D}", request)
    {
    }
}

public sealed class DeleteAutoColorApiRequest : RequestBase
{
    public DeleteAutoColorApiRequest(Guid id)
        : base(HttpMethod.Delete, $"auto/colors/{id:D}")
    {
    }
}

public sealed class SearchAutoColorsApiRequest
    : JsonRequest<SearchAutoColorsRequest, IReadOnlyCollection<AutoColorResponse>>
{
    /// <summary>
    /// The default search passes a null MetadataSearchFilter and no paging; the model search below
    /// follows the same pattern.
    /// </summary>
    public SearchAutoColorsApiRequest(SearchAutoColorsRequest? request = null)
        : base(
            HttpMethod.Post,
            "auto/colors/search",
            request ?? new SearchAutoColorsRequest((MetadataSearchFilter?)null))
    {
    }
}

public sealed class ListAutoModelsApiRequest : RequestBase<IReadOnlyCollection<AutoModelResponse>>
{
    public ListAutoModelsApiRequest()
        : base(HttpMethod.Get, "auto/models")
    {
    }
}

public sealed class GetAutoModelApiRequest : RequestBase<AutoModelResponse>
{
    public GetAutoModelApiRequest(Guid id)
        : base(HttpMethod.Get, $"auto/models/{id:D}")
    {
    }
}

public sealed class CreateAutoModelApiRequest : JsonRequest<CreateAutoModelRequest, AutoModelResponse>
{
    public CreateAutoModelApiRequest(CreateAutoModelRequest request)
        : base(HttpMethod.Post, "auto/models", request)
    {
    }
}

public sealed class UpdateAutoModelApiRequest : JsonRequest<UpdateAutoModelRequest, AutoModelResponse>
{
    public UpdateAutoModelApiRequest(Guid id, UpdateAutoModelRequest request)
        : base(HttpMethod.Patch, $"auto/models/{id:D}", request)
    {
    }
}

public sealed class DeleteAutoModelApiRequest : RequestBase
{
    public DeleteAutoModelApiRequest(Guid id)
        : base(HttpMethod.Delete, $"auto/models/{id:D}")
    {
    }
}

public sealed class SearchAutoModelsApiRequest
    : JsonRequest<SearchAutoModelsRequest, IReadOnlyCollection<AutoModelResponse>>
{
    public SearchAutoModelsApiRequest(SearchAutoModelsRequest? request = null)
        : base(
            HttpMethod.Post,
            "auto/models/search",
            request ?? new SearchAutoModelsRequest((MetadataSearchFilter?)null))
    {
    }
}
