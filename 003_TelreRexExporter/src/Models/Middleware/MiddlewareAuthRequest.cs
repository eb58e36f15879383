/*
 * Carries a login and a password together as an authentication request.
 */
namespace TelreRex.Exporter.Models.Middleware;

public record MiddlewareAuthRequest(string Login, string Password);
