using System.Net;

namespace TelreRex.EntityCatalog.SDK;

/// <summary>
/// Non-success response of the entity catalog API; the message is the problem's detail or title, else
/// the status line.
/// </summary>
public sealed class EntityCatalogApiException(HttpStatusCode statusCode, EntityCatalogProblemDetails? problem, string message)
    : Exception(message), IApiException
{
    public HttpStatusCode StatusCode { get; } = statusCode;

    public EntityCatalogProblemDetails? Problem { get; } = problem;
}
