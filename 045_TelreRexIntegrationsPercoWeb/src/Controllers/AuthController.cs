/*
 * Issues bearer tokens for the single login configured in Credentials options. Login checks the
 * posted pair against the current configuration, and refresh re-issues a token for a caller whose
 * identity name still matches that login. Failures go through an authentication reporter whose
 * errors container builds the response.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using TelreRex.Integrations.PercoWeb.Extensions;
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models;
using Swashbuckle.AspNetCore.Annotations;

namespace TelreRex.Integrations.PercoWeb.Controllers
{
    [Route("api/v{version:apiVersion}/[controller]")]
    [ApiController]
    public class AuthController(IJwtProvider jwtProvider, IOptionsMonitor<Credentials> optionsMonitor, IWebApiReportersFactory<AuthController> webApiReportersFactory) : ControllerBase
    {
        [HttpPost("login")]
        [AllowAnonymous]
        [SwaggerResponse(StatusCodes.Status200OK, type: typeof(Bearer))]
        [SwaggerResponse(StatusCodes.Status401Unauthorized, "Указан неверный пароль", typeof(IReadOnlyList<string>))]
        public IActionResult Login(Credentials credentials)
        {
            // Disposed at method end, after any error result has already been built from its
            // container.
            using var webApiReporterWrapper = webApiReportersFactory.Create<IUsersAuthenticationReporter>();

            // CurrentValue is read on each request, so a reloaded configuration changes the
            // accepted pair without a restart; login and password must both match exactly, case
            // included.
            if (credentials.Login != optionsMonitor.CurrentValue.Login || credentials.Password != optionsMonitor.CurrentValue.Password)
            {
                webApiReporterWrapper.Reporter.InvalidPassword(credentials.Login);
                return webApiReporterWrapper.ErrorsContainer.BuildActionResult();
            }
            
            var token = jwtProvider.CreateToken(credentials.Login, out var tokenExpiryTime);

            return Ok(new Bearer(token, tokenExpiryTime));
        }

        [HttpPost("refresh-token")]
        [SwaggerResponse(StatusCodes.Status200OK, type: typeof(Bearer))]
        [SwaggerResponse(StatusCodes.Status401Unauthorized, "Невозможно обновить токен, т.к. пользователь изначально не авторизован", typeof(IReadOnlyList<string>))]
        public IActionResult RefreshToken()
        {
            using var webApiReporterWrapper = webApiReportersFactory.Create<IUsersAuthenticationReporter>();

            // An anonymous or nameless identity is refused, and so is a name that no longer equals
            // the configured login, e.g. a token issued for an old login after the configuration
            // changed.
            if (User.Identity == null || String.IsNullOrEmpty(User.Identity.Name) || User.Identity.Name != optionsMonitor.CurrentValue.Login)
            {
                webApiReporterWrapper.Reporter.Unauthorized();
                return webApiReporterWrapper.ErrorsContainer.BuildActionResult();
            }

            var token = jwtProvider.CreateToken(User.Identity.Name, out var tokenExpiryTime);

            return Ok(new Bearer(token, tokenExpiryTime));
        }
    }
}
