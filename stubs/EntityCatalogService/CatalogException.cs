// Stand-in for the entity catalog service: an error that the service answers as a problem document
// with its status code.
namespace EntityCatalogService;

public sealed class CatalogException(int status, string detail) : Exception(detail)
{
    public int Status { get; } = status;

    public static CatalogException NotFound(string what, object id) => new(StatusCodes.Status404NotFound, $"{what} '{id}' not found.");

    public static CatalogException BadRequest(string detail) => new(StatusCodes.Status400BadRequest, detail);
}
