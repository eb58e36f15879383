using TelreRex.EntityCatalog.SDK.Models;
using TelreRex.EntityCatalog.SDK.Requests;

namespace TelreRex.EntityCatalog.SDK;

/// <summary>
/// Every handler receives the raising client and the caller's token, so a handler can cancel with
/// the same request or call back into the client. Because the delegate returns ValueTask, a raiser
/// can await each handler in turn rather than fire and forget. TArgs is contravariant, so a handler
/// written for a base EventArgs type can be attached to an event with more derived arguments, such
/// as RequestEventArgs or ResponseEventArgs.
/// </summary>
public delegate ValueTask AsyncEventHandler<in TArgs>(
  IEntityCatalogClient client,
  TArgs args,
  CancellationToken cancellationToken = default )
  where TArgs : EventArgs;

/// <summary>
/// Entity Catalog Client.
/// </summary>
public interface IEntityCatalogClient {
  /// <summary>
  /// Triggers when a request to API is made.
  /// </summary>
  event AsyncEventHandler<RequestEventArgs> OnMakingApiRequest;

  /// <summary>
  /// Triggers when a response from API is received.
  /// </summary>
  event AsyncEventHandler<ResponseEventArgs> OnApiResponseReceived;

  /// <summary>
  /// Sends a request without a content.
  /// </summary>
  /// <param name="request">
  /// A request.
  /// </param>
  /// <param name="cancellationToken">
  /// Cancellation token.
  /// </param>
  Task SendAsync( IRequest request, CancellationToken cancellationToken = default );

  /// <summary>
  /// Sends a request with a content.
  /// </summary>
  /// <param name="request">
  /// A request.
  /// </param>
  /// <param name="cancellationToken">
  /// Cancellation token.
  /// </param>
  /// <typeparam name="TResponse">
  /// Response type.
  /// </typeparam>
  Task<TResponse> SendAsync<TResponse>( IRequest<TResponse> request,
    CancellationToken cancellationToken = default );

  /// <summary>
  /// Downloads a file to a temporary location and returns metadata describing the response.
  /// </summary>
  /// <param name="request">
  /// A request.
  /// </param>
  /// <param name="cancellationToken">
  /// Cancellation token.
  /// </param>
  Task<DownloadedFile> DownloadAsync( IDownloadRequest request,
    CancellationToken cancellationToken = default );

  /// <summary>
  /// Downloads a file and copies the response content into <paramref name="destination" />.
  /// </summary>
  /// <param name="request">
  /// A request.
  /// </param>
  /// <param name="destination">
  /// Destination stream.
  /// </param>
  /// <param name="cancellationToken">
  /// Cancellation token.
  /// </param>
  Task DownloadAsync( IDownloadRequest request, Stream destination,
    CancellationToken cancellationToken = default );
}
