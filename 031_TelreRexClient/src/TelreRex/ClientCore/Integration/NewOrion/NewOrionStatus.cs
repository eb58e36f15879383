/*
 * Status of the integration; Disabled is zero and therefore the default value.
 */
namespace TelreRex.ClientCore.Integration.NewOrion
{
    public enum NewOrionStatus
    {
        Disabled = 0,
        Error,
        InProcess,
        Initialized
    }
}
