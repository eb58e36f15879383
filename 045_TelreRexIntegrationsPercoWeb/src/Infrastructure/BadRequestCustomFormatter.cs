using Microsoft.AspNetCore.Mvc;

namespace TelreRex.Integrations.PercoWeb.Infrastructure;

/// <summary>
/// Answers an invalid request body as the other errors are answered: 400 with a list of messages.
/// </summary>
public static class BadRequestCustomFormatter
{
    public static IActionResult Format(ActionContext actionContext) =>
        new BadRequestObjectResult(actionContext.ModelState
            .SelectMany(r => r.Value!.Errors.Select(e => string.IsNullOrEmpty(r.Key) ? e.ErrorMessage : $"{r.Key}: {e.ErrorMessage}"))
            .ToList());
}
