/*
 * Base failure report with IsSuccess fixed at false and IsErrorPermanent defaulting to false.
 * Subclasses can override IsErrorPermanent.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    public class FailureReport : IConnectionReport
    {
        public bool IsSuccess { get; } = false;

        public virtual bool IsErrorPermanent => false;
    }
}
