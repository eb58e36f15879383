/*
 * Exposes an admin-only, Bearer-authenticated endpoint that lists the channels of a
 * video-surveillance server given by host. It hands the lookup to the analytics servers manager
 * and turns a null result into an error response built from the errors the request's reporter
 * wrapper collected.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TelreRex.Integration.PercoWeb.Extensions;
using TelreRex.Integration.PercoWeb.Interfaces;
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using TelreRex.Integration.PercoWeb.Models;

namespace TelreRex.Integration.PercoWeb.Controllers;

[Route("api/[controller]")]
[Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
[ApiController]
public class AnalyticsServersController : ControllerBase
{
    private readonly IAnalyticsServersManager _analyticsServersManager;
    private readonly IWebApiReportersFactory<AnalyticsServersController> _webApiReportersFactory;

    public AnalyticsServersController(
        IAnalyticsServersManager analyticsServersManager,
        IWebApiReportersFactory<AnalyticsServersController> webApiReportersFactory)
    {
        _analyticsServersManager = analyticsServersManager;
        _webApiReportersFactory = webApiReportersFactory;
    }

    /// <summary>
    /// Получить каналы видеонаблюдения
    /// </summary>
    /// <param name="host">Хост сервера видеонаблюдения</param>
    [HttpGet("{host}/channels")]
    public async Task<ActionResult<IReadOnlyList<AnalyticsChannel>>> GetChannelsAsync(string host)
    {
        // The reporter passed to the manager and the errors container read on failure come from
        // this one wrapper, which is disposed when the action ends.
        using var wrapper = _webApiReportersFactory.CreateAnalyticsServerChannelsReporter();
        var result = await _analyticsServersManager.GetChannelsAsync(host, wrapper.WebApiReporter, cancellationToken: HttpContext.RequestAborted);

        // Null is the failure signal, so an empty list still returns 200 OK.
        return result != null
            ? Ok(result)
            : wrapper.ErrorsContainer.BuildActionResult();
    }
}
