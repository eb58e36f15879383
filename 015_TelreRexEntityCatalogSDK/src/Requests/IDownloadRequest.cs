namespace TelreRex.EntityCatalog.SDK.Requests;

/// <summary>
/// Request whose response is a file rather than a JSON body.
/// </summary>
public interface IDownloadRequest : IRequest {
}
