/*
 * Exposes the HTTP endpoints for reading and editing the integration's configuration: the Perco
 * Web server, analytics servers, and bindings between verification points and analytics channels.
 * Each action delegates to IConfigurationEditorService through the ExecuteWithReporterAsync
 * extension. It passes a lambda that receives a reporter of the interface named in the generic
 * arguments and forwards the request data plus the request's abort token. The controller keeps no
 * state beyond the injected service, and the whole class requires a Bearer token with the Admin
 * role.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TelreRex.Integrations.PercoWeb.Extensions;
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models;
using Swashbuckle.AspNetCore.Annotations;
namespace TelreRex.Integrations.PercoWeb.Controllers;

/// <summary>
/// With API version 1 this resolves to api/v1/settings, the prefix that every action route below is
/// appended to. The Bearer scheme and Admin role requirement apply to every action here. Tokens
/// built by JwtProvider.CreateToken always carry that role, so any of them that still validates
/// passes the role check.
/// </summary>
[Route("api/v{version:apiVersion}/[controller]")]
[Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
[ApiController]
public class SettingsController : ControllerBase
{
    /// <summary>
    /// Set once through the constructor; every action routes its work through this single service.
    /// </summary>
    private readonly IConfigurationEditorService configurationEditorService;

    public SettingsController(IConfigurationEditorService configurationEditorService)
    {
        this.configurationEditorService = configurationEditorService;
    }

    // GET api/v1/settings
    #region Получение конфигурационных данных для отображения на UI редактора
    /// <summary>
    ///     Получение текущих настроек
    /// </summary>
    /// <returns></returns>
    [HttpGet]
    [SwaggerResponse(200, null, typeof(ConfigurationDescription))]
    public async Task<IActionResult> Get()
    {
        // The lambda runs with a reporter supplied by the extension. HttpContext.RequestAborted is
        // the token cancelled when the client disconnects, handed on so the service can observe
        // it.
        return await this.ExecuteWithReporterAsync<SettingsController, IRemovePairConfigurationReporter, ConfigurationDescription>(
            (reporter) => configurationEditorService.GetConfigurationDescriptionAsync(reporter, HttpContext.RequestAborted)
        );
    }
    #endregion

    // PATCH api/v1/settings/perco
    #region Обновление информации о сервере Perco Web
    /// <summary>
    ///     Обновление конфигурации Web сервера
    /// </summary>
    /// <remarks>
    ///     Необходимо перезапустить AgentService TelreRex,
    ///     чтобы изменения вступили в силу.
    /// </remarks>
    /// <param name="percoWebServerDetails"></param>
    /// <returns></returns>
    [HttpPatch("perco")]
    [SwaggerResponse(200, null, typeof(Uri))]
    [SwaggerResponse(400, "Невалидная конфигурация", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(400, "Недостаточно прав для обновления конфигурационного файла", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(500, "Внутренняя ошибка сервера", typeof(IReadOnlyList<string>))]
    public async Task<IActionResult> UpdatePercoWebServerAsync(PercoWebServerDetails percoWebServerDetails)
    {
        // With [ApiController], percoWebServerDetails is bound from the request body, and a body
        // that fails model validation is answered with 400 before this method runs. The third
        // generic argument, Uri, is the payload type documented for the 200 response.
        return await this.ExecuteWithReporterAsync<SettingsController, ISaveConfigurationReporter, Uri>(
            (reporter) => configurationEditorService.UpdatePercoWebServerAsync(percoWebServerDetails, reporter, HttpContext.RequestAborted)
        );
    }
    #endregion

    #region Настройка аналитических серверов
    // POST api/v1/settings/analyticsServers
    #region Добавление нового сервера аналитики
    /// <summary>
    ///     Добавление нового сервера аналитики
    /// </summary>
    /// <remarks>
    ///     Необходимо перезапустить AgentService TelreRex,
    ///     чтобы изменения вступили в силу.
    /// </remarks>
    /// <param name="analyticsServerDetails"></param>
    /// <returns></returns>
    [HttpPost("analyticsServers")]
    [SwaggerResponse(200, null, typeof(Uri))]
    [SwaggerResponse(400, "Невалидная конфигурация", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(400, "Ошибка выполнения запроса в сервере аналитики", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(400, "Недостаточно прав для обновления конфигурационного файла", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(500, "Внутренняя ошибка сервера", typeof(IReadOnlyList<string>))]
    public async Task<IActionResult> AddAnalyticsServerAsync(AnalyticsServerDetails analyticsServerDetails)
    {
        // This action shares the analyticsServers prefix with the delete and binding actions
        // below, which are told apart by verb and segment count. A POST to analyticsServers with
        // no host segment reaches only this action.
        return await this.ExecuteWithReporterAsync<SettingsController, IAddAnalyticsServerConfigurationReporter, Uri>(
            (reporter) => configurationEditorService.AddAnalyticsServerAsync(analyticsServerDetails, reporter, HttpContext.RequestAborted)
        );
    }
    #endregion

    // DELETE api/v1/settings/analyticsServers/{host}
    #region Удаление выбранного сервера аналитики
    /// <summary>
    ///     Удаление выбранного сервера аналитики
    /// </summary>
    /// <remarks>
    ///     Необходимо перезапустить AgentService TelreRex,
    ///     чтобы изменения вступили в силу.
    /// </remarks>
    /// <param name="host"></param>
    /// <returns></returns>
    [HttpDelete("analyticsServers/{host}")]
    [SwaggerResponse(204)]
    [SwaggerResponse(400, "Невалидная конфигурация", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(400, "Недостаточно прав для обновления конфигурационного файла", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(404, "Не найден сервер аналитики", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(500, "Внутренняя ошибка сервера", typeof(IReadOnlyList<string>))]
    public async Task<IActionResult> DeleteAnalyticsServerAsync(string host)
    {
        // Only two generic arguments are given, so there is no result type, matching the
        // documented 204 with no body on success. The host comes from the route, so a request to
        // analyticsServers/{host}/{pointId} goes to DeleteBindingAsync instead.
        return await this.ExecuteWithReporterAsync<SettingsController, IRemoveAnalyticsServerConfigurationReporter>(
            (reporter) => configurationEditorService.DeleteAnalyticsServerAsync(host, reporter, HttpContext.RequestAborted)
        );
    }
    #endregion

    // POST api/v1/settings/analyticsServers/{host}
    #region Добавление связки точки верификации и аналитического канала
    /// <summary>
    ///     Добавление связки точки верификации и аналитического канала
    /// </summary>
    /// <remarks>
    ///     Рекомендуем в РабочийСтол Администратора добавить связки каналов и точками верификации сразу на все необходимые устройства Perco Web.
    ///     Необходимо перезапустить AgentService TelreRex,
    ///     чтобы изменения вступили в силу.
    /// </remarks>
    /// <param name="host"></param>
    /// <param name="pair"></param>
    /// <returns></returns>
    [HttpPost("analyticsServers/{host}")]
    [SwaggerResponse(200, null, typeof(PairDescription))]
    [SwaggerResponse(400, "Невалидная конфигурация", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(400, "Недостаточно прав для обновления конфигурационного файла", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(400, "Канал сервера аналитики не соответствует необходимым требованиям", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(404, "Не найден сервер аналитики", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(404, "Не найден канал в сервере аналитики", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(404, "Точка верификации не найдена в Perco Web сервере", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(500, "Внутренняя ошибка сервера", typeof(IReadOnlyList<string>))]
    public async Task<IActionResult> AddBindingAsync(string host, Pair pair)
    {
        // POST and PUT share the route analyticsServers/{host}, so the verb alone decides between
        // adding a binding here and updating one in UpdateBindingAsync. The host comes from the
        // route and pair from the body.
        return await this.ExecuteWithReporterAsync<SettingsController, IAddPairConfigurationReporter, PairDescription>(
            (reporter) => configurationEditorService.AddBindingAsync(host, pair, reporter, HttpContext.RequestAborted)
        );
    }
    #endregion

    // PUT api/v1/settings/analyticsServers/{host}
    #region Обновление информации о связке точки верификации и аналитического канала
    /// <summary>
    ///     Обновление информации о связке точки верификации и аналитического канала
    /// </summary>
    /// <remarks>
    ///     Необходимо перезапустить AgentService TelreRex,
    ///     чтобы изменения вступили в силу.
    /// </remarks>
    /// <param name="host"></param>
    /// <param name="updatePairDetails"></param>
    /// <returns></returns>
    [HttpPut("analyticsServers/{host}")]
    [SwaggerResponse(200, null, typeof(PairDescription))]
    [SwaggerResponse(400, "Невалидная конфигурация", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(400, "Недостаточно прав для обновления конфигурационного файла", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(400, "Канал сервера аналитики не соответствует необходимым требованиям", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(404, "Не найден сервер аналитики", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(404, "Не найден канал в сервере аналитики", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(404, "Не найдена связка точки верификации и канала", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(404, "Точка верификации не найдена в Perco Web сервере", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(500, "Внутренняя ошибка сервера", typeof(IReadOnlyList<string>))]
    public async Task<IActionResult> UpdateBindingAsync(string host, UpdatePairDetails updatePairDetails)
    {
        // Returns the updated binding as PairDescription. The documented 404 cases cover a missing
        // server, channel, binding or verification point.
        return await this.ExecuteWithReporterAsync<SettingsController, IUpdatePairConfigurationReporter, PairDescription>(
            (reporter) => configurationEditorService.UpdateBindingAsync(host, updatePairDetails, reporter, HttpContext.RequestAborted)
        );
    }
    #endregion

    // DELETE api/v1/settings/analyticsServers/{host}/{pointId}
    #region Удаление выбранного связки точки верификации и аналитического канала
    /// <summary>
    ///     Удаление выбранного связки точки верификации и аналитического канала
    /// </summary>
    /// <remarks>
    ///     Необходимо перезапустить AgentService TelreRex,
    ///     чтобы изменения вступили в силу.
    /// </remarks>
    /// <param name="host"></param>
    /// <param name="pointId"></param>
    /// <returns></returns>
    [HttpDelete("analyticsServers/{host}/{pointId}")]
    [SwaggerResponse(204)]
    [SwaggerResponse(400, "Невалидная конфигурация", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(400, "Недостаточно прав для обновления конфигурационного файла", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(404, "Не найден сервер аналитики", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(404, "Не найдена связка точки верификации и канала", typeof(IReadOnlyList<string>))]
    [SwaggerResponse(500, "Внутренняя ошибка сервера", typeof(IReadOnlyList<string>))]
    public async Task<IActionResult> DeleteBindingAsync(string host, uint pointId)
    {
        // pointId is bound as uint, so a segment like -5 or abc fails binding and [ApiController]
        // answers 400 without calling the service, while 42 binds and is passed on unchanged. As
        // with the server delete, no result type is given, matching the 204.
        return await this.ExecuteWithReporterAsync<SettingsController, IRemovePairConfigurationReporter>(
            (reporter) => configurationEditorService.DeleteBindingAsync(host, pointId, reporter, HttpContext.RequestAborted)
        );
    }
    #endregion

    #endregion
}
