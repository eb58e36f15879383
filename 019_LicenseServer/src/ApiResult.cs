using System.Net;

namespace LicenseServer;

/// <summary>
/// The outcome of a REST call: the status, and the server's error text when it failed.
/// </summary>
public record ApiResult(HttpStatusCode StatusCode, string? Error)
{
    public bool IsSuccess => Error is null;
}
