using System.ComponentModel.DataAnnotations;

namespace TelreRex.Integrations.PercoWeb.Models;

/// <summary>
/// The access-control server and the credentials this service logs in with.
/// </summary>
public record PercoWebServer
{
    [Required(ErrorMessage = "Необходимо указать адрес сервера Perco Web")]
    public required Uri Uri { get; init; }

    [Required(ErrorMessage = "Необходимо указать учётные данные сервера Perco Web")]
    public required Credentials Credentials { get; init; }
}
