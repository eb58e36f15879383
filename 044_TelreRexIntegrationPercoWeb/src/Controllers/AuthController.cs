/*
 * Issues and renews JWT Bearer tokens for the one administrator account whose login and password
 * come from the Credentials options. Login compares the posted credentials with those options and,
 * on a match, asks the JWT provider for a token and its expiry. RefreshToken reissues a token only
 * when the caller's identity name equals the configured login. Failures go through a
 * users-authentication reporter whose errors container builds the error response.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using TelreRex.Integration.PercoWeb.Extensions;
using TelreRex.Integration.PercoWeb.Interfaces;
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using TelreRex.Integration.PercoWeb.Models;

namespace TelreRex.Integration.PercoWeb.Controllers;

[Route("api/[controller]")]
[ApiController]
public class AuthController : ControllerBase
{
    private readonly IJwtProvider _jwtProvider;
    /// <summary>
    /// Read through CurrentValue on each request, so reloaded configuration applies to the next
    /// call.
    /// </summary>
    private readonly IOptionsMonitor<Credentials> _optionsMonitor;
    private readonly IWebApiReportersFactory<AuthController> _webApiReportersFactory;

    public AuthController(IJwtProvider jwtProvider, IOptionsMonitor<Credentials> optionsMonitor, IWebApiReportersFactory<AuthController> webApiReportersFactory)
    {
        _jwtProvider = jwtProvider;
        _optionsMonitor = optionsMonitor;
        _webApiReportersFactory = webApiReportersFactory;
    }

    /// <summary>
    /// Аутентификация, получение JWT Bearer токена
    /// </summary>
    /// <param name="credentials">Учетные данные администратора</param>
    [HttpPost("login")]
    [AllowAnonymous]
    public ActionResult<Bearer> Login(Credentials credentials)
    {
        using var wrapper = _webApiReportersFactory.CreateUsersAuthenticationReporter();
        // Both fields must match exactly under ordinal string comparison. A mismatch in either one
        // reports InvalidPassword with the supplied login.
        if (credentials.Login != _optionsMonitor.CurrentValue.Login ||
            credentials.Password != _optionsMonitor.CurrentValue.Password)
        {
            wrapper.WebApiReporter.InvalidPassword(credentials.Login);
            return wrapper.ErrorsContainer.BuildActionResult();
        }
            
        // The expiry comes back through the out parameter so it can be sent in Bearer beside the
        // token.
        var token = _jwtProvider.CreateToken(credentials.Login, out var expires);
        return Ok(new Bearer(access: token, expires));
    }

    /// <summary>
    /// Обновить JWT Bearer токен. Данный метод вызывать перед истечением текущего токена, поле expires в ответе на авторизацию/обновления токена
    /// </summary>
    [HttpPost("refresh-token")]
    public ActionResult<Bearer> RefreshToken()
    {
        using var wrapper = _webApiReportersFactory.CreateUsersAuthenticationReporter();
        // A missing identity, an empty name, or a name other than the configured login is rejected
        // as Unauthorized. This includes a token issued before the login was changed in
        // configuration.
        if (User.Identity == null || string.IsNullOrEmpty(User.Identity.Name) || User.Identity.Name != _optionsMonitor.CurrentValue.Login)
        {
            wrapper.WebApiReporter.Unauthorized();
            return wrapper.ErrorsContainer.BuildActionResult();
        }
            
        var token = _jwtProvider.CreateToken(User.Identity.Name, out var expires);
        return Ok(new Bearer(access: token, expires));
    }
}
