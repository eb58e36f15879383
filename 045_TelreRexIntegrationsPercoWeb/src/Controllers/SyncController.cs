/*
 * Lets an admin read, start and cancel the database synchronization run by
 * ISynchronizeDatabaseService. State is read straight from the service. Start and cancel go
 * through the synchronous ExecuteWithReporter extension with a reporter, and the Swagger
 * attributes document their failures as 400.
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
/// Same Bearer-plus-Admin requirement as the settings controller; for version 1 the route resolves
/// to api/v1/sync.
/// </summary>
[Route("api/v{version:apiVersion}/[controller]")]
[Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
[ApiController]
public class SyncController : ControllerBase
{
    private readonly ISynchronizeDatabaseService synchronizeDatabaseService;

    public SyncController(ISynchronizeDatabaseService synchronizeDatabaseService)
    {
        this.synchronizeDatabaseService = synchronizeDatabaseService;
    }

    // GET api/v1/sync
    #region Получение текущего состояния синхронизации баз данных
    /// <summary>
    ///     Проверка состояния синхронизации
    /// </summary>
    /// <returns></returns>
    [HttpGet]
    [SwaggerResponse(200, null, typeof(SynchronizationState))]
    public IActionResult GetState()
    {
        // No reporter is used here: whatever GetState returns is wrapped in a 200 response as is.
        return Ok(synchronizeDatabaseService.GetState());
    }
    #endregion

    // POST api/v1/sync
    #region Запуск синхронизации баз данных
    /// <summary>
    ///     Запуск синхронизации мгновенно. По-умолчанию синхронизация запускается каждую минуту
    /// </summary>
    /// <returns></returns>
    [HttpPost]
    [SwaggerResponse(204)]
    [SwaggerResponse(400, "Синхронизация баз данных уже запущена", typeof(IReadOnlyList<string>))]
    public IActionResult Start()
    {
        // Called with no cancellation token, unlike the settings actions, so the request abort is
        // not handed to the service.
        return this.ExecuteWithReporter<SyncController, IStartSynchronizationReporter>(
            (reporter) => synchronizeDatabaseService.Start(reporter)
        );
    }
    #endregion

    // DELETE api/v1/sync
    #region Отмена текущей синхронизации
    /// <summary>
    ///     Отмена текущей синхронизации
    /// </summary>
    /// <returns></returns>
    [HttpDelete]
    [SwaggerResponse(204)]
    [SwaggerResponse(400, "Синхронизация баз ещё не запускалась", typeof(IReadOnlyList<string>))]
    public IActionResult Cancel()
    {
        // Acts on a synchronization already started; the documented 400 covers calling this before
        // any has run.
        return this.ExecuteWithReporter<SyncController, ICancelSynchronizationReporter>(
            (reporter) => synchronizeDatabaseService.Cancel(reporter)
        );
    }
    #endregion
}
