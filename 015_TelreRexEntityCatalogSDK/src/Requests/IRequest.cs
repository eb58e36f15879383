using System.Text.Json;

namespace TelreRex.EntityCatalog.SDK.Requests;

/// <summary>
/// Base request without any content.
/// </summary>
public interface IRequest {
  /// <summary>
  /// HTTP method.
  /// </summary>
  public HttpMethod Method { get; }

  /// <summary>
  /// API path.
  /// </summary>
  public string Path { get; }

  /// <summary>
  /// HTTP completion options.
  /// </summary>
  public HttpCompletionOption CompletionOption { get; }

  /// <summary>
  /// Creates the HTTP request content.
  /// </summary>
  /// <param name="jsonOptions">
  /// JSON serializer options.
  /// </param>
  public HttpContent? ToHttpContent( JsonSerializerOptions jsonOptions );
}
