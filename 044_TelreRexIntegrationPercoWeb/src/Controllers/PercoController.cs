/*
 * Serves the person and car verification callbacks, which are hidden from the API explorer, and an
 * admin-only endpoint that lists verification points. The two verification actions pass the event
 * to the verification service with a reporter from the general reporters factory. They answer with
 * Ok and whatever result the service returns. The points endpoint first authenticates against the
 * SDK service, then fetches the points, and collects errors through a web API reporter.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TelreRex.Integration.PercoWeb.Extensions;
using TelreRex.Integration.PercoWeb.Interfaces;
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using TelreRex.Integration.PercoWeb.Models.Perco;

namespace TelreRex.Integration.PercoWeb.Controllers;

[Route("api/[controller]/verification")]
[ApiController]
public class PercoController : ControllerBase
{
    private readonly IPercoWebVerificationService _percoWebVerificationService;
    private readonly IPercoWebSdkService _percoWebSdkService;
    private readonly IWebApiReportersFactory<PercoController> _webApiReportersFactory;
    /// <summary>
    /// Supplies reporters for the verification callbacks, which use wrapper.Reporter rather than
    /// the web API reporter and errors container used by the points endpoint.
    /// </summary>
    private readonly IReportersFactory _reportersFactory;

    public PercoController(
        IPercoWebVerificationService percoWebVerificationService,
        IPercoWebSdkService percoWebSdkService,
        IWebApiReportersFactory<PercoController> webApiReportersFactory,
        IReportersFactory reportersFactory)
    {
        _percoWebVerificationService = percoWebVerificationService;
        _percoWebSdkService = percoWebSdkService;
        _webApiReportersFactory = webApiReportersFactory;
        _reportersFactory = reportersFactory;
    }
        
    /// <summary>
    /// This action has no authorization attribute, unlike GetVerifyPointsAsync, so it accepts
    /// requests without a Bearer token.
    /// </summary>
    [HttpPost("person")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public async Task<ActionResult<VerificationResult>> VerifyPersonAsync(VerificationEvent verificationEvent)
    {
        using var wrapper = _reportersFactory.CreateVerifyPersonReporter<PercoController>();
        // HttpContext.RequestAborted cancels the verification when the client disconnects.
        var result = await _percoWebVerificationService.VerifyPersonAsync(verificationEvent, wrapper.Reporter, cancellationToken: HttpContext.RequestAborted);
        return Ok(result);
    }
        
    [HttpPost("car")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public async Task<ActionResult<VerificationResult>> VerifyCarAsync(VerificationEvent verificationEvent)
    {
        using var wrapper = _reportersFactory.CreateVerifyCarReporter<PercoController>();
        var result = await _percoWebVerificationService.VerifyCarAsync(verificationEvent, wrapper.Reporter, cancellationToken: HttpContext.RequestAborted);
        return Ok(result);
    }
        
    [HttpGet("points")]
    [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
    public async Task<ActionResult<IReadOnlyList<VerifyPoint>>> GetVerifyPointsAsync()
    {
        using var wrapper = _webApiReportersFactory.CreatePercoWebServerConnectionReporter();
        // Authentication must succeed before the points request. On failure the errors reported
        // during AuthAsync form the response, and GetVerifyPointsAsync is not called.
        var authenticated = await _percoWebSdkService.AuthAsync(wrapper.WebApiReporter, cancellationToken: HttpContext.RequestAborted);
        if (!authenticated)
        {
            return wrapper.ErrorsContainer.BuildActionResult();
        }
        
        // The same reporter is passed again, so a null result produces a response from the errors
        // of this request.
        var result = await _percoWebSdkService.GetVerifyPointsAsync(wrapper.WebApiReporter, cancellationToken: HttpContext.RequestAborted);

        return result != null
            ? Ok(result)
            : wrapper.ErrorsContainer.BuildActionResult();
    }
}
