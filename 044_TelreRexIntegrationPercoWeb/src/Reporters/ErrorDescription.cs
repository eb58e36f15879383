/*
 * Holds an error message and an optional status code, defaulting to zero.
 */
namespace TelreRex.Integration.PercoWeb.Reporters;

public record ErrorDescription(string Error, int StatusCode = default);
