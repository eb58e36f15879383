/*
 * Token string together with the date and time it expires.
 */
namespace TelreRex.Integrations.PercoWeb.Models;

public record Bearer(string Token, DateTime ExpiresDateTime);
