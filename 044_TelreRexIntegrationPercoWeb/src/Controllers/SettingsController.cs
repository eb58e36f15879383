/*
 * Provides admin-only HTTP endpoints that read the current configuration and edit the Perco
 * server, the analytics servers and their point bindings. Each editing action takes a reporter
 * wrapper from the factory and passes its WebApiReporter, along with the request-abort token, to
 * the configuration editor service. A null or false result then becomes a response built from the
 * same wrapper's errors container. The using declaration disposes the wrapper when the action
 * returns, after that response has been built.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using TelreRex.Integration.PercoWeb.Extensions;
using TelreRex.Integration.PercoWeb.Interfaces;
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using TelreRex.Integration.PercoWeb.Models;

namespace TelreRex.Integration.PercoWeb.Controllers;

[ApiController]
[Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
[Route("api/[controller]")]
public class SettingsController : ControllerBase
{
    private readonly IConfigurationEditorService _configurationEditorService;
    private readonly IOptionsMonitor<Configuration> _optionsMonitor;
    private readonly IWebApiReportersFactory<SettingsController> _webApiReportersFactory;

    public SettingsController(
        IConfigurationEditorService configurationEditorService,
        IOptionsMonitor<Configuration> optionsMonitor,
        IWebApiReportersFactory<SettingsController> webApiReportersFactory)
    {
        _configurationEditorService = configurationEditorService;
        _optionsMonitor = optionsMonitor;
        _webApiReportersFactory = webApiReportersFactory;
    }

    [HttpGet]
    public ActionResult<ConfigurationDescription> Get()
    {
        // CurrentValue is read on each request, so the description follows configuration reloads
        // picked up by the options monitor without a restart.
        return Ok(_optionsMonitor.CurrentValue.GetDescription());
    }

    [HttpPatch("perco")]
    public async Task<ActionResult<Uri>> UpdatePercoWebServerAsync(PercoWebServerDetails percoWebServerDetails)
    {
        using var wrapper = _webApiReportersFactory.CreateSaveConfigurationReporter();
        var result = await _configurationEditorService.UpdatePercoWebServerAsync(
            percoWebServerDetails,
            wrapper.WebApiReporter,
            HttpContext.RequestAborted);
        // A null Uri means the update failed and the reporter recorded why. Any other value is
        // returned with 200.
        return result == null ? wrapper.ErrorsContainer.BuildActionResult() : Ok(result);
    }

    [HttpPost("analyticsServers")]
    public async Task<ActionResult<Uri>> AddAnalyticsServerAsync(AnalyticsServerDetails analyticsServerDetails)
    {
        using var wrapper = _webApiReportersFactory.CreateAddAnalyticsServerConfigurationReporter();
        var result = await _configurationEditorService.AddAnalyticsServerAsync(
            analyticsServerDetails,
            wrapper.WebApiReporter,
            HttpContext.RequestAborted);
        return result == null ? wrapper.ErrorsContainer.BuildActionResult() : Ok(result);
    }

    [HttpDelete("analyticsServers/{host}")]
    public async Task<ActionResult> DeleteAnalyticsServerAsync(string host)
    {
        using var wrapper = _webApiReportersFactory.CreateRemoveAnalyticsServerConfigurationReporter();
        var result = await _configurationEditorService.DeleteAnalyticsServerAsync(
            host,
            wrapper.WebApiReporter,
            HttpContext.RequestAborted);
        // True yields 204 with no body. False yields the error response from the collected errors.
        return result
            ? NoContent()
            : wrapper.ErrorsContainer.BuildActionResult();
    }

    [HttpPost("analyticsServers/{host}")]
    public async Task<ActionResult<Pair>> AddBindingAsync(string host, Pair pair)
    {
        // The reporter comes from the remove-analytics-server factory method because the service's
        // AddBindingAsync takes an IRemoveAnalyticsServerConfigurationReporter.
        using var wrapper = _webApiReportersFactory.CreateRemoveAnalyticsServerConfigurationReporter();
        var result = await _configurationEditorService.AddBindingAsync(
            host,
            pair,
            wrapper.WebApiReporter,
            HttpContext.RequestAborted);
        return result == null ? wrapper.ErrorsContainer.BuildActionResult() : Ok(result);
    }

    /// <summary>
    /// pointId binds from the route as uint, so a negative or non-numeric segment fails model
    /// binding and ApiController answers 400 before the action runs.
    /// </summary>
    [HttpDelete("analyticsServers/{host}/{pointId}")]
    public async Task<ActionResult> DeleteBindingAsync(string host, uint pointId)
    {
        // The pair-save reporter matches the ISavePairConfigurationReporter parameter of the
        // service's DeleteBindingAsync.
        using var wrapper = _webApiReportersFactory.CreateSavePairConfigurationReporter();
        var result = await _configurationEditorService.DeleteBindingAsync(
            host,
            pointId,
            wrapper.WebApiReporter,
            HttpContext.RequestAborted);
        return result
            ? NoContent()
            : wrapper.ErrorsContainer.BuildActionResult();
    }
}
