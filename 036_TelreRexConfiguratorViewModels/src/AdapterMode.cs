/*
 * The three ways a network adapter can be configured: disabled, DHCP, or manual.
 */
namespace TelreRex.Configurator.ViewModels
{
    public enum AdapterMode
    {
        Disabled,
        DHCP,
        Manual,
    }
}
