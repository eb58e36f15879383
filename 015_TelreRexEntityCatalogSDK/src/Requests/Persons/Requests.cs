/*
 * Requests for the persons resource: paged listing via the query string, JSON search, fetch by id,
 * two photo downloads, multipart create and update, and delete. Ids are formatted with the "D"
 * GUID format, which is hyphenated and has no braces.
 */
using System.Net.Http;
using TelreRex.EntityCatalog.SDK.Models;

namespace TelreRex.EntityCatalog.SDK.Requests.Persons;

public sealed class ListPersonsApiRequest(ListPersonsOptions? options = null)
    : RequestBase<PagedResponse<PersonResponse>>(HttpMethod.Get, CreatePath(options))
{
    private static string CreatePath(ListPersonsOptions? options)
    {
        // Null options fall back to defaults. Values that format to null or blank, such as an
        // unset nullable number or a null OrderBy, are left out, so setting only page 2 gives
        // "persons?page=2".
        options ??= new ListPersonsOptions();
        return EntityCatalogPath.Build(
            "persons",
            ("page", EntityCatalogPath.Format(options.Page)),
            ("per_page", EntityCatalogPath.Format(options.PerPage)),
            ("order_by", options.OrderBy),
            ("sort", options.Sort));
    }
}

/// <summary>
/// A missing search body is replaced by an empty SearchPersonsRequest, because JsonRequest rejects
/// null.
/// </summary>
public sealed class SearchPersonsApiRequest(SearchPersonsRequest? request = null)
    : JsonRequest<SearchPersonsRequest, PagedResponse<PersonResponse>>(
        HttpMethod.Post,
        "persons/search",
        request ?? new SearchPersonsRequest());

public sealed class GetPersonApiRequest(Guid id)
    : RequestBase<PersonResponse>(HttpMethod.Get, $"persons/{id:D}");

public sealed class GetPersonOriginalPhotoApiRequest(Guid id)
    : DownloadRequestBase($"persons/{id:D}/photos/original");

public sealed class GetPersonDisplayPhotoApiRequest(Guid id)
    : DownloadRequestBase($"persons/{id:D}/photos/display");

public sealed class CreatePersonApiRequest(CreatePersonRequest request)
    : MultipartRequestBase<PersonResponse>(HttpMethod.Post, "persons")
{
    protected override void BuildContent(global::System.Net.Http.MultipartFormDataContent content, global::System.Text.Json.JsonSerializerOptions jsonOptions)
    {
        // Null fields add no part. Gender is sent as its lower-cased enum name, and the birth date
        // in the "O" form yyyy-MM-dd. Group ids go as one JSON part and the photo as a file part.
        AddString(content, "lastName", request.LastName);
        AddString(content, "firstName", request.FirstName);
        AddString(content, "patronymic", request.Patronymic);
        AddString(content, "gender", EntityCatalogPath.FormatLowerInvariant(request.Gender));
        AddString(content, "birthDate", EntityCatalogPath.Format(request.BirthDate));
        AddString(content, "positionId", EntityCatalogPath.Format(request.PositionId));
        AddJson(content, jsonOptions, "groupIds", request.GroupIds);
        AddFile(content, "photo", request.Photo);
    }
}

public sealed class UpdatePersonApiRequest(Guid id, UpdatePersonRequest request)
    : MultipartRequestBase<PersonResponse>(HttpMethod.Patch, $"persons/{id:D}")
{
    protected override void BuildContent(global::System.Net.Http.MultipartFormDataContent content, global::System.Text.Json.JsonSerializerOptions jsonOptions)
    {
        AddString(content, "lastName", request.LastName);
        AddString(content, "firstName", request.FirstName);
        AddString(content, "patronymic", request.Patronymic);
        AddString(content, "gender", EntityCatalogPath.FormatLowerInvariant(request.Gender));
        // Unlike create, birth date and position go through Optional. A value that is defined but
        // empty is sent as an empty part, while an undefined one is left out.
        AddOptionalString(content, "birthDate", request.BirthDate, value => EntityCatalogPath.Format(value));
        AddOptionalString(content, "positionId", request.PositionId, value => EntityCatalogPath.Format(value));
        AddJson(content, jsonOptions, "groupIds", request.GroupIds);
        AddFile(content, "photo", request.Photo);
    }
}

public sealed class DeletePersonApiRequest(Guid id)
    : RequestBase(HttpMethod.Delete, $"persons/{id:D}");
