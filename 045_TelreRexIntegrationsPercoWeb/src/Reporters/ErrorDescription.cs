/*
 * Carries an error message plus an optional status code, which defaults to zero.
 */
namespace TelreRex.Integrations.PercoWeb.Reporters;

public record ErrorDescription(string Error, int StatusCode = 0);
