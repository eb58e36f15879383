/*
 * Reports success with IsErrorPermanent false and does not derive from FailureReport.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    public class SuccessReport : IConnectionReport
    {
        public bool IsSuccess { get; } = true;

        public bool IsErrorPermanent => false;
    }
}
