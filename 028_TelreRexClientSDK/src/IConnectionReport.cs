/*
 * Outcome of a connection attempt: whether it succeeded, and whether a failure is permanent.
 */
namespace TelreRex.Client.SDK;

public interface IConnectionReport
{
    bool IsSuccess { get; }
    bool IsErrorPermanent { get; }
}
