/*
 * Receives person and car verification events and forwards each to the verification service,
 * returning its result with 200; a third, admin-only action lists verify points from the SDK
 * service. Each verification action opens a reporter wrapper for the request and passes its
 * reporter and the request-aborted token along.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TelreRex.Integrations.PercoWeb.Extensions;
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models.Perco;
using Swashbuckle.AspNetCore.Annotations;

namespace TelreRex.Integrations.PercoWeb.Controllers
{
    [Route("api/v{version:apiVersion}/[controller]/verification")]
    [ApiController]
    public class PercoController(IPercoWebVerificationService percoWebVerificationService, IPercoWebSdkService percoWebSdkService, IReportersFactory reportersFactory) : ControllerBase
    {
        /// <summary>
        /// Left out of the generated API description, so it does not appear in the Swagger
        /// document.
        /// </summary>
        [HttpPost("person")]
        [ApiExplorerSettings(IgnoreApi = true)]
        [SwaggerResponse(StatusCodes.Status200OK, type: typeof(VerificationResult))]
        public async Task<IActionResult> VerifyPersonAsync(VerificationEvent verificationEvent)
        {
            using var wrapper = reportersFactory.Create<IVerifyPersonReporter, PercoController>();
            // The service result is returned as is with 200; the wrapper lives until after this
            // await and is disposed when the method returns.
            var verificationResult = await percoWebVerificationService.VerifyPersonAsync(verificationEvent, wrapper.Reporter, HttpContext.RequestAborted);

            return Ok(verificationResult);
        }

        [HttpPost("car")]
        [ApiExplorerSettings(IgnoreApi = true)]
        [SwaggerResponse(StatusCodes.Status200OK, type: typeof(VerificationResult))]
        public async Task<IActionResult> VerifyCarAsync(VerificationEvent verificationEvent)
        {
            // Same flow as person verification, but with the car reporter and the car verification
            // call.
            using var wrapper = reportersFactory.Create<IVerifyCarReporter, PercoController>();
            var verificationResult = await percoWebVerificationService.VerifyCarAsync(verificationEvent, wrapper.Reporter, HttpContext.RequestAborted);

            return Ok(verificationResult);
        }

        [HttpGet("points")]
        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        [SwaggerResponse(StatusCodes.Status200OK, type: typeof(IReadOnlyList<VerifyPoint>))]
        [SwaggerResponse(StatusCodes.Status400BadRequest, "Ошибка выполнения запроса", typeof(IReadOnlyList<string>))]
        [SwaggerResponse(StatusCodes.Status500InternalServerError, "Внутренняя ошибка сервера", typeof(IReadOnlyList<string>))]
        public Task<IActionResult> GetVerifyPointsAsync()
        {
            // Unlike the verification actions, this goes through the shared helper, which hands it
            // a connection reporter; the Admin role on a Bearer token is required at action level
            // because the class carries no Authorize attribute.
            return this.ExecuteWithReporterAsync<PercoController, IPercoWebServerConnectionReporter, IReadOnlyList<VerifyPoint>>(
                reporter => percoWebSdkService.GetVerifyPointsAsync(reporter, HttpContext.RequestAborted));
        }
    }
}
