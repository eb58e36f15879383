using TelreRex.Client.SDK;
using Xunit;

namespace TelreRex.Client.Models.Tests;

public class RetryPolicyAndReportsTests
{
    [Fact]
    public void FibonacciRetryPolicy_WaitsLongerEachTime_ThenStaysAt34Seconds()
    {
        var delays = new FibonacciRetryPolicy().ReconnectDelays.Take(12).Select(x => x.TotalSeconds);

        Assert.Equal(new double[] { 0, 1, 1, 2, 3, 5, 8, 13, 21, 34, 34, 34 }, delays);
    }

    public static TheoryData<string, bool, bool> Reports => new()
    {
        { nameof(IConnectionReportFactory.CreateSuccess), true, false },
        { nameof(IConnectionReportFactory.CreateInvalidCredential), false, true },
        { nameof(IConnectionReportFactory.ConnectedToSecondaryNetworkAdapter), false, true },
        { nameof(IConnectionReportFactory.CreateNotResponding), false, false },
        { nameof(IConnectionReportFactory.CreateUnavailable), false, false },
        { nameof(IConnectionReportFactory.CreateConnectionLimit), false, false },
        { nameof(IConnectionReportFactory.CreateUnknownError), false, false },
        { nameof(IConnectionReportFactory.CreateAuthError), false, false },
        { nameof(IConnectionReportFactory.CreateEnterpriseError), false, false },
    };

    /// <summary>
    /// Only wrong credentials and a connection over the secondary network adapter are failures
    /// that retrying cannot cure.
    /// </summary>
    [Theory]
    [MemberData(nameof(Reports))]
    public void ConnectionReportFactory_TellsSuccessAndPermanentFailures(string kind, bool success, bool permanent)
    {
        var factory = ConnectionReportFactory.Instance;
        var report = kind switch
        {
            nameof(IConnectionReportFactory.CreateSuccess) => factory.CreateSuccess(),
            nameof(IConnectionReportFactory.CreateInvalidCredential) => factory.CreateInvalidCredential(),
            nameof(IConnectionReportFactory.ConnectedToSecondaryNetworkAdapter) => factory.ConnectedToSecondaryNetworkAdapter("10.0.0.1"),
            nameof(IConnectionReportFactory.CreateNotResponding) => factory.CreateNotResponding(),
            nameof(IConnectionReportFactory.CreateUnavailable) => factory.CreateUnavailable(),
            nameof(IConnectionReportFactory.CreateConnectionLimit) => factory.CreateConnectionLimit(),
            nameof(IConnectionReportFactory.CreateUnknownError) => factory.CreateUnknownError(new IOException()),
            nameof(IConnectionReportFactory.CreateAuthError) => factory.CreateAuthError(),
            _ => factory.CreateEnterpriseError(),
        };

        Assert.Equal((success, permanent), (report.IsSuccess, report.IsErrorPermanent));
    }
}
