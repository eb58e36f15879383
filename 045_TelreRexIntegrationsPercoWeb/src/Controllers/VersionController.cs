/*
 * Returns the service's version information. Unlike the settings and sync controllers, it carries
 * no [Authorize] attribute, so no role check is declared here.
 */
using Microsoft.AspNetCore.Mvc;
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Models;
using Swashbuckle.AspNetCore.Annotations;
namespace TelreRex.Integrations.PercoWeb.Controllers;

[Route("api/v{version:apiVersion}/[controller]")]
[ApiController]
public class VersionController : ControllerBase
{
    private readonly IAppInformationService appInformationService;

    public VersionController(IAppInformationService appInformationService)
    {
        this.appInformationService = appInformationService;
    }

    /// <summary>
    ///     Проверка версии сервиса
    /// </summary>
    /// <returns></returns>
    [HttpGet]
    [SwaggerResponse(200, null, typeof(VersionInfo))]
    public ActionResult<VersionInfo> GetVersionInfo()
    {
        // Wraps the VersionInfo property in a 200 response without reshaping it.
        return Ok(appInformationService.VersionInfo);
    }
}
