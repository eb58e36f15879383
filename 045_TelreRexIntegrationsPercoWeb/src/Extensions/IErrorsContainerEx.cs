using Microsoft.AspNetCore.Mvc;
using TelreRex.Integrations.PercoWeb.Interfaces;

namespace TelreRex.Integrations.PercoWeb.Extensions;

public static class IErrorsContainerEx
{
    /// <summary>
    /// The messages as a list of strings, with the highest status that a reporter gave them; 500
    /// where none gave one.
    /// </summary>
    public static IActionResult BuildActionResult(this IErrorsContainer errorsContainer)
    {
        var errors = errorsContainer.GetErrors();
        var statusCode = errors.Select(r => r.StatusCode).DefaultIfEmpty().Max();
        return new ObjectResult(errors.Select(r => r.Error).ToList())
        {
            StatusCode = statusCode > 0 ? statusCode : StatusCodes.Status500InternalServerError
        };
    }

    public static string? BuildLastError(this IErrorsContainer errorsContainer) => errorsContainer.GetErrors().LastOrDefault()?.Error;
}
