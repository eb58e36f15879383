/*
 * Holds a shared default password as a const, so its value is compiled into each caller.
 */
namespace TelreRex.Configurator.SDK.Config;

public static class DefaultConstants
{
    public const string DefaultPassword = "";
}
