/*
 * Failure report whose error is permanent, because IsErrorPermanent is overridden to return true.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    public class InvalidCredentialReport : FailureReport
    {
        public override bool IsErrorPermanent { get; } = true;
    }
}
