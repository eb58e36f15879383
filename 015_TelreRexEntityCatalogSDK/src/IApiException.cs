using System.Net;

namespace TelreRex.EntityCatalog.SDK;

/// <summary>
/// Error thrown when the entity catalog API answers with a non-success status code.
/// </summary>
public interface IApiException {
  /// <summary>
  /// HTTP status code of the response.
  /// </summary>
  HttpStatusCode StatusCode { get; }

  /// <summary>
  /// The error body, or null when the response carried none that could be read.
  /// </summary>
  EntityCatalogProblemDetails? Problem { get; }
}
