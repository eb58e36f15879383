/*
 * Polls a server every 10 seconds for license-check errors and license details, and passes both to
 * a report callback. The timer starts at once from the constructor. Each tick limits its two
 * requests with a 4-second timeout that is linked to a lifetime token, and Dispose cancels that
 * token. If either handler returns null, the tick throws LicenseException, catches it itself and
 * skips the report.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;
using System.Threading.Tasks;

namespace ConfigGUI.Model;

public class LicenseCheckingWatcher : IDisposable
{
    private readonly Uri _uri;
    private readonly CancellationTokenSource _lifetime = new();
    private readonly GetLicenseReportHandler _getServerLicenseCheckingInfoAsync;
    private readonly GetLicenseInfoHandler _getLicenseInfoAsync;
    private readonly Action<IReadOnlyList<string>, LicenseInfo?> _report;
    private readonly Timer _timer;

    public LicenseCheckingWatcher(
        Uri uri,
        GetLicenseReportHandler getServerLicenseCheckingInfoAsync,
        GetLicenseInfoHandler getLicenseInfoAsync,
        Action<IReadOnlyList<string>, LicenseInfo?> report)
    {
        _uri = uri;
        _getServerLicenseCheckingInfoAsync = getServerLicenseCheckingInfoAsync;
        _getLicenseInfoAsync = getLicenseInfoAsync;
        _report = report;
        // A due time of zero makes the first check start immediately. Later checks run every 10
        // seconds, whether or not earlier ones have finished.
        _timer = new Timer(OnTick, this, TimeSpan.Zero, TimeSpan.FromSeconds(10));
    }

    private async void OnTick(object state)
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(4));
        // The linked token is cancelled when 4 seconds pass or when Dispose cancels _lifetime,
        // whichever happens first.
        using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token);
        LicenseCheckingInfo response;
        LicenseInfo licenseInfo;

        try
        {
            // A null result becomes a LicenseException, so the catch below ends the tick without
            // calling _report. The license info is requested only after the checking report
            // succeeds.
            response = await _getServerLicenseCheckingInfoAsync(_uri, combined.Token) ?? throw new LicenseException();
            licenseInfo = await _getLicenseInfoAsync(_uri, combined.Token) ?? throw new LicenseException();    
        }
        catch (LicenseException)
        {
            return;
        }

        _report(response.Errors, licenseInfo);
    }

    public void Dispose()
    {
        _timer.Dispose();
        // The timer is disposed first so no new tick starts. Cancelling next aborts the requests
        // of a tick that is still in flight.
        _lifetime.Cancel();
        _lifetime.Dispose();
    }

    public delegate Task<LicenseCheckingInfo> GetLicenseReportHandler(Uri serverUri, CancellationToken cancellationToken);

    public delegate Task<LicenseInfo> GetLicenseInfoHandler(Uri serverUri, CancellationToken cancellationToken);
}

public class LicenseException : Exception
{
    public LicenseException()
    {
    }
}
