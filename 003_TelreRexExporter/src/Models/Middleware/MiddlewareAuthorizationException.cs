/*
 * Authorization-failure subtype of MiddlewareErrorException whose endpoint path is left at its
 * null default.
 */
using System.Net;

namespace TelreRex.Exporter.Models.Middleware;

public class MiddlewareAuthorizationException(string message, HttpStatusCode statusCode, MiddlewareErrorResponse? serviceError = null)
    : MiddlewareErrorException(message, statusCode, serviceError);
