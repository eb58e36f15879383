/*
 * Extends MiddlewareClientException by storing an optional MiddlewareErrorResponse; message,
 * status code and endpoint path pass to the base.
 */
using System.Net;

namespace TelreRex.Exporter.Models.Middleware;

public class MiddlewareErrorException(string message, HttpStatusCode statusCode, MiddlewareErrorResponse? serviceError = null, string? endpointPath = null)
    : MiddlewareClientException(message, statusCode, endpointPath)
{
    private readonly MiddlewareErrorResponse? _serviceError = serviceError;
}
