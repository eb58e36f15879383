namespace TelreRex.EntityCatalog.SDK;

/// <summary>
/// Arguments of <see cref="IEntityCatalogClient.OnApiResponseReceived" />: the HTTP response received.
/// </summary>
public sealed class ResponseEventArgs( HttpResponseMessage response ) : EventArgs {
  /// <summary>
  /// HTTP response.
  /// </summary>
  public HttpResponseMessage Response { get; } = response;
}
