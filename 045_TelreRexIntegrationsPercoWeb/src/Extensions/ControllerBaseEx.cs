using Microsoft.AspNetCore.Mvc;
using TelreRex.Integrations.PercoWeb.Interfaces;

namespace TelreRex.Integrations.PercoWeb.Extensions;

/// <summary>
/// Runs a service call with a reporter of the controller's own reporters factory: a result (or
/// true) is the answer, null (or false) answers with the errors the reporter collected.
/// </summary>
public static class ControllerBaseEx
{
    public static async Task<IActionResult> ExecuteWithReporterAsync<TController, TReporter, TResult>(this TController controller, Func<TReporter, Task<TResult>> execute)
        where TController : ControllerBase where TReporter : class
    {
        using var reporterContext = Create<TController, TReporter>(controller);
        var result = await execute(reporterContext.Reporter);
        return result is null ? reporterContext.ErrorsContainer.BuildActionResult() : controller.Ok(result);
    }

    public static async Task<IActionResult> ExecuteWithReporterAsync<TController, TReporter>(this TController controller, Func<TReporter, Task<bool>> execute)
        where TController : ControllerBase where TReporter : class
    {
        using var reporterContext = Create<TController, TReporter>(controller);
        return await execute(reporterContext.Reporter) ? controller.NoContent() : reporterContext.ErrorsContainer.BuildActionResult();
    }

    public static IActionResult ExecuteWithReporter<TController, TReporter>(this TController controller, Func<TReporter, bool> execute)
        where TController : ControllerBase where TReporter : class
    {
        using var reporterContext = Create<TController, TReporter>(controller);
        return execute(reporterContext.Reporter) ? controller.NoContent() : reporterContext.ErrorsContainer.BuildActionResult();
    }

    private static Reporters.ReporterContext<TReporter> Create<TController, TReporter>(TController controller)
        where TController : ControllerBase where TReporter : class =>
        controller.HttpContext.RequestServices.GetRequiredService<IWebApiReportersFactory<TController>>().Create<TReporter>();
}
