/*
 * Fixed connection outcomes: one always successful, and one always failed with the error marked
 * permanent.
 */
using TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;
public class SuccessSocketConnectReport : IConnectionReport
{
    public bool IsSuccess => true;
    public bool IsErrorPermanent => false;
}

public class ErrorSocketConnectReport : IConnectionReport
{
    public bool IsSuccess => false;
    public bool IsErrorPermanent => true;
}
