/*
 * Exception that stores an HTTP status code and an optional endpoint path in private fields.
 */
using System.Net;

namespace TelreRex.Exporter.Models.Middleware;

public class MiddlewareClientException(string message, HttpStatusCode statusCode, string? endpointPath = null)
    : Exception(message)
{
    private readonly HttpStatusCode _statusCode = statusCode;
    private readonly string? _endpointPath = endpointPath;
}
