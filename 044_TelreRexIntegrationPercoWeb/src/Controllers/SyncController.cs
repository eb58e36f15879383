/*
 * Provides admin-only endpoints that read, start and cancel database synchronization. Start and
 * Cancel call the service synchronously, each with a reporter from its own wrapper. They answer
 * 204 when the service returns true; otherwise they return a response built from that wrapper's
 * collected errors.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TelreRex.Integration.PercoWeb.Extensions;
using TelreRex.Integration.PercoWeb.Interfaces;
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using TelreRex.Integration.PercoWeb.Models;

namespace TelreRex.Integration.PercoWeb.Controllers;

[ApiController]
[Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
[Route("api/[controller]")]
public class SyncController : ControllerBase
{
    private readonly ISynchronizeDatabaseService _synchronizeDatabaseService;
    private readonly IWebApiReportersFactory<SyncController> _webApiReportersFactory;

    public SyncController(
        ISynchronizeDatabaseService synchronizeDatabaseService,
        IWebApiReportersFactory<SyncController> webApiReportersFactory)
    {
        _synchronizeDatabaseService = synchronizeDatabaseService;
        _webApiReportersFactory = webApiReportersFactory;
    }

    [HttpGet]
    public ActionResult<SynchronizationState> GetState()
    {
        // No reporter is involved here; the state is returned with 200 exactly as the service
        // gives it.
        return Ok(_synchronizeDatabaseService.GetState());
    }

    [HttpPost]
    public ActionResult Start()
    {
        using var wrapper = _webApiReportersFactory.CreateStartSynchronizationReporter();
        var result = _synchronizeDatabaseService.Start(wrapper.WebApiReporter);
        return result ? NoContent() : wrapper.ErrorsContainer.BuildActionResult();
    }

    [HttpDelete]
    public ActionResult Cancel()
    {
        using var wrapper = _webApiReportersFactory.CreateCancelSynchronizationReporter();
        var result = _synchronizeDatabaseService.Cancel(wrapper.WebApiReporter);
        return result ? NoContent() : wrapper.ErrorsContainer.BuildActionResult();
    }
}
