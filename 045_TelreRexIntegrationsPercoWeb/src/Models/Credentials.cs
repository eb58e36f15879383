using System.ComponentModel.DataAnnotations;

namespace TelreRex.Integrations.PercoWeb.Models;

/// <summary>
/// A login and its password: of this service's administrator, of the access-control server or of
/// an analytics server.
/// </summary>
public record Credentials
{
    [Required(ErrorMessage = "Необходимо указать логин")]
    public required string Login { get; init; }

    [Required(ErrorMessage = "Необходимо указать пароль")]
    public required string Password { get; init; }
}
