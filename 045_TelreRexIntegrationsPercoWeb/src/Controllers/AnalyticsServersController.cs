/*
 * Exposes an admin-only HTTP endpoint that lists the channels of one analytics server, handing the
 * work to the injected manager through the shared reporter-based execution helper.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TelreRex.Integrations.PercoWeb.Extensions;
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models;
using Swashbuckle.AspNetCore.Annotations;

namespace TelreRex.Integrations.PercoWeb.Controllers
{
    /// <summary>
    /// The version segment is filled in by API versioning, so with version 1 the path reads
    /// api/v1/AnalyticsServers/{host}/channels.
    /// </summary>
    [Route("api/v{version:apiVersion}/[controller]")]
    [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
    [ApiController]
    public class AnalyticsServersController(IAnalyticsServersManager analyticsServersManager) : ControllerBase
    {
        [HttpGet("{host}/channels")]
        [SwaggerResponse(StatusCodes.Status200OK, type: typeof(IReadOnlyList<AnalyticsChannel>))]
        [SwaggerResponse(StatusCodes.Status400BadRequest, "Ошибка авторизации пользователя в сервере аналитики", typeof(IReadOnlyList<string>))]
        [SwaggerResponse(StatusCodes.Status400BadRequest, "Ошибка выполнения запроса в сервере аналитики", typeof(IReadOnlyList<string>))]
        [SwaggerResponse(StatusCodes.Status400BadRequest, "Сервер аналитики не доступен", typeof(IReadOnlyList<string>))]
        [SwaggerResponse(StatusCodes.Status404NotFound, "Сервер аналитики не найден", typeof(IReadOnlyList<string>))]
        [SwaggerResponse(StatusCodes.Status500InternalServerError, "Внутренняя ошибка сервера", typeof(IReadOnlyList<string>))]
        public Task<IActionResult> GetChannelsAsync(string host)
        {
            // The helper supplies the reporter to the lambda, host is passed on from the route
            // unchanged, and RequestAborted lets the manager stop when the client disconnects; the
            // SwaggerResponse attributes above only describe responses in the generated docs and
            // do not set them.
            return this.ExecuteWithReporterAsync<AnalyticsServersController, IGetAnalyticsServerChannelsReporter, IReadOnlyList<AnalyticsChannel>>(
                reporter => analyticsServersManager.GetChannelsAsync(host, reporter, HttpContext.RequestAborted));
        }
    }
}
