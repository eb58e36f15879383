/*
 * Outcome code in which Ok is zero, so an unset default value reads as Ok.
 */
namespace TelreRex.Integration.PercoWeb.Models.Perco;

public enum Result
{
    Ok = 0,
    Deny = 1,
}
