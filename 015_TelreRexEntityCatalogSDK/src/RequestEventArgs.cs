namespace TelreRex.EntityCatalog.SDK;

/// <summary>
/// Arguments of <see cref="IEntityCatalogClient.OnMakingApiRequest" />: the HTTP request about to be sent.
/// </summary>
public sealed class RequestEventArgs( HttpRequestMessage request ) : EventArgs {
  /// <summary>
  /// HTTP request.
  /// </summary>
  public HttpRequestMessage Request { get; } = request;
}
