using System.Net;
using Microsoft.Extensions.Options;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Integrations.PercoWeb.Extensions;
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models;

namespace TelreRex.Integrations.PercoWeb.Services;

/// <summary>
/// The analytics servers of the settings: their channels and identity, the synchronizer that adds
/// persons to their shared database, and the event streams that verifications wait on. One stream
/// (subscription) is kept per server and user; one unused for ten minutes is closed.
/// </summary>
public class AnalyticsServersManager(IOptionsMonitor<Configuration> optionsMonitor) : BackgroundService, IAnalyticsServersManager, IAnalyticsServersInfoService
{
    private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);
    private static readonly TimeSpan SubscriptionLifeTime = TimeSpan.FromMinutes(10);
    private readonly Dictionary<(Uri Uri, string Login, string Password), Subscription> _subscriptions = new();
    private readonly SemaphoreSlim _semaphoreSlim = new(1, 1);

    public async Task<IReadOnlyList<AnalyticsChannel>?> GetChannelsAsync(string host, IGetAnalyticsServerChannelsReporter getAnalyticsServerChannelsReporter, CancellationToken cancellationToken)
    {
        var analyticsServer = optionsMonitor.CurrentValue.AnalyticsServers.FirstOrDefault(r => r.Uri.Host == host);
        if (analyticsServer is null)
        {
            getAnalyticsServerChannelsReporter.AnalyticsServerNotFound(host);
            return null;
        }
        var service = await ConnectAsync(analyticsServer.Uri, analyticsServer.Credentials.Login, analyticsServer.Credentials.Password, getAnalyticsServerChannelsReporter, cancellationToken);
        if (service is null)
            return null;
        try
        {
            var channels = await service.Channels.GetAnalyticsChannelsInfoAsync(cancellationToken);
            return [.. channels.Select(r => new AnalyticsChannel((uint)r.Index, r.Name, r.IsEnabled))];
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            Report(exception, analyticsServer.Uri, analyticsServer.Credentials.Login, getAnalyticsServerChannelsReporter);
            return null;
        }
    }

    /// <summary>
    /// A channel that exists answers whether it is enabled; null where it, its server or the answer
    /// is missing.
    /// </summary>
    public async Task<bool?> VerifyChannelAsync(string host, uint channelIndex, IVerifyAnalyticsChannelReporter verifyAnalyticsChannelReporter, CancellationToken cancellationToken)
    {
        var channels = await GetChannelsAsync(host, verifyAnalyticsChannelReporter, cancellationToken);
        if (channels is null)
            return null;
        var channel = channels.FirstOrDefault(r => r.Index == channelIndex);
        if (channel is null)
        {
            verifyAnalyticsChannelReporter.ChannelNotFound(channelIndex);
            return null;
        }
        return channel.IsEnable;
    }

    public async Task<IReadOnlyList<AnalyticsServerInfo>?> GetAnalyticsServersInfoAsync(IReadOnlyList<AnalyticsServer> analyticsServers, IGetAnalyticsServersInfoReporter getAnalyticsServersInfoReporter, CancellationToken cancellationToken)
    {
        var analyticsServersInfo = new List<AnalyticsServerInfo>();
        foreach (var analyticsServer in analyticsServers)
        {
            var service = await ConnectAsync(analyticsServer.Uri, analyticsServer.Credentials.Login, analyticsServer.Credentials.Password, getAnalyticsServersInfoReporter, cancellationToken);
            if (service is null)
                return null;
            try
            {
                var serverInfo = await service.Server.GetServerInfoAsync(cancellationToken);
                var storageSettings = await service.Storage.GetStorageSettingsAsync(cancellationToken);
                analyticsServersInfo.Add(new AnalyticsServerInfo(analyticsServer.Uri, serverInfo.ServerID, storageSettings.Connection));
            }
            catch (Exception exception) when (exception is not OperationCanceledException)
            {
                Report(exception, analyticsServer.Uri, analyticsServer.Credentials.Login, getAnalyticsServersInfoReporter);
                return null;
            }
        }
        return analyticsServersInfo;
    }

    /// <summary>
    /// The analytics servers share one database, so persons are added through the first of them.
    /// </summary>
    public async Task<ISynchronizer?> CreateSynchronizerAsync(ICreateSynchronizerReporter createSynchronizerReporter, CancellationToken cancellationToken)
    {
        var analyticsServer = optionsMonitor.CurrentValue.AnalyticsServers.FirstOrDefault();
        if (analyticsServer is null)
        {
            createSynchronizerReporter.AnalyticsServersIsRequired();
            return null;
        }
        var service = await ConnectAsync(analyticsServer.Uri, analyticsServer.Credentials.Login, analyticsServer.Credentials.Password, createSynchronizerReporter, cancellationToken);
        return service is null ? null : new Synchronizer(analyticsServer.Uri, analyticsServer.Credentials.Login, service);
    }

    public Task<bool?> WaitUntilPersonAppearsAsync(uint personId, uint channelIndex, Uri uri, string login, string password, TimeSpan waitTimeout,
        IWaitUntilReporter waitUntilReporter, CancellationToken cancellationToken) =>
        WaitAsync(uri, login, password, channelIndex, waitUntilReporter, cancellationToken,
            subscription => subscription.WaitUntilPersonAppearsAsync(personId, channelIndex, waitUntilReporter, waitTimeout, cancellationToken));

    public Task<bool?> WaitUntilCarAppearsAsync(IReadOnlyList<string> numbers, uint channelIndex, Uri uri, string login, string password, TimeSpan waitTimeout,
        IWaitUntilReporter waitUntilReporter, CancellationToken cancellationToken) =>
        WaitAsync(uri, login, password, channelIndex, waitUntilReporter, cancellationToken,
            subscription => subscription.WaitUntilCarAppearsAsync(numbers, channelIndex, waitUntilReporter, waitTimeout, cancellationToken));

    public Task<bool?> WaitUntilPersonOrCarAppearsAsync(uint personId, IReadOnlyList<string> numbers, uint channelIndex, Uri uri, string login, string password,
        TimeSpan waitTimeout, IWaitUntilReporter waitUntilReporter, CancellationToken cancellationToken) =>
        WaitAsync(uri, login, password, channelIndex, waitUntilReporter, cancellationToken,
            subscription => subscription.WaitUntilPersonOrCarAppearsAsync(personId, numbers, channelIndex, waitUntilReporter, waitTimeout, cancellationToken));

    /// <summary>
    /// Waits on the server's subscription, opened anew where there is none, where its stream broke
    /// or where it does not watch the channel; it watches every channel bound to the server.
    /// </summary>
    private async Task<bool?> WaitAsync(Uri uri, string login, string password, uint channelIndex, IWaitUntilReporter waitUntilReporter,
        CancellationToken cancellationToken, Func<ISubscription, Task<bool?>> wait)
    {
        Subscription? subscription;
        using (await _semaphoreSlim.UseAutoOpenSemaphoreAsync(cancellationToken))
        {
            var key = (uri, login, password);
            if (!_subscriptions.TryGetValue(key, out subscription) || !subscription.IsAlive || !subscription.ChannelsIndexes.Contains(channelIndex))
            {
                var channelsIndexes = optionsMonitor.CurrentValue.AnalyticsServers.Where(r => r.Uri == uri).SelectMany(r => r.Pairs)
                    .Select(r => r.ChannelIndex).Append(channelIndex).Distinct().ToList();
                subscription?.Dispose();
                _subscriptions.Remove(key);
                var service = await ConnectAsync(uri, login, password, waitUntilReporter, cancellationToken);
                if (service is null)
                    return null;
                _subscriptions[key] = subscription = new Subscription(uri, login, service, channelsIndexes);
            }
        }
        return await wait(subscription);
    }

    /// <summary>
    /// Closes, once a minute, the subscriptions that are broken or unused.
    /// </summary>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        try
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                await Task.Delay(TimeSpan.FromMinutes(1), stoppingToken);
                using (await _semaphoreSlim.UseAutoOpenSemaphoreAsync(stoppingToken))
                {
                    foreach (var (key, subscription) in _subscriptions.Where(r => !r.Value.IsAlive || DateTime.UtcNow - r.Value.LastUseDateTime > SubscriptionLifeTime).ToList())
                    {
                        subscription.Dispose();
                        _subscriptions.Remove(key);
                    }
                }
            }
        }
        finally
        {
            foreach (var subscription in _subscriptions.Values)
                subscription.Dispose();
        }
    }

    /// <summary>
    /// Logs in to an analytics server; null, reported, where it does not answer or let the user in.
    /// </summary>
    private static async Task<AnalyticServiceHttp?> ConnectAsync(Uri uri, string login, string password, IAnalyticsServerConnectionReporter analyticsServerConnectionReporter, CancellationToken cancellationToken)
    {
        try
        {
            var service = await AnalyticServiceHttp.CreateAsync(new RequestParameters { ServerAddress = uri, Timeout = RequestTimeout }, cancellationToken);
            await service.JwtAuthPostAsync(service.RequestParameters.With(r => r.User = new ServerUser(login, password)), cancellationToken);
            return service;
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            Report(exception, uri, login, analyticsServerConnectionReporter);
            return null;
        }
    }

    /// <summary>
    /// Hands a failed call to the reporter's method for it, where the reporter has one.
    /// </summary>
    internal static void Report(Exception exception, Uri uri, string login, IUnknowExceptionReporter reporter)
    {
        switch (exception)
        {
            case NotAuthException when reporter is IAnalyticsServerConnectionReporter connectionReporter:
                connectionReporter.AnalyticsServerUserUnauthorized(uri, login);
                break;
            case ConnectFailureException or HttpTimeoutException when reporter is IAnalyticsServerConnectionReporter connectionReporter:
                connectionReporter.AnalyticsServerConnectionError(uri);
                break;
            case HttpSendErrorException { StatusCode: HttpStatusCode.Forbidden } when reporter is IAnalyticsServerSendRequestReporter sendRequestReporter:
                sendRequestReporter.Forbidden(uri, login);
                break;
            case HttpApiException when reporter is IAnalyticsServerSendRequestReporter sendRequestReporter:
                sendRequestReporter.AnalyticsServerRequestError(exception);
                break;
            default:
                reporter.UnknowException(exception);
                break;
        }
    }
}
