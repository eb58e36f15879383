namespace TelreRex.EntityCatalog.SDK.Requests;

/// <summary>
/// Request whose response body is read as <typeparamref name="TResponse" />.
/// </summary>
/// <typeparam name="TResponse">
/// Response type.
/// </typeparam>
public interface IRequest<TResponse> : IRequest {
}
