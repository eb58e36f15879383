using System.Net;

namespace LicenseServer;

/// <summary>
/// The outcome of a REST call that answers with a value; Value is set only on success.
/// </summary>
public record ApiResult<T>(HttpStatusCode StatusCode, T? Value, string? Error) : ApiResult(StatusCode, Error);
