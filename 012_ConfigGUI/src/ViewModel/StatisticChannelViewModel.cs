/*
 * Refreshes the status of one analytics channel every three seconds while the view is open. A
 * DispatcherTimer started in the constructor raises ticks on the UI thread. Each tick requests the
 * server status, picks the channel whose ID equals the index of the channel passed in Parameter,
 * and converts it into ChannelStatus. Dispose detaches the handler and stops the timer.
 */
using System;
using JetBrains.Annotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using ConfigGUI.Model.Data;
using ConfigGUI.Utils;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules;
using ConfigGUI.ViewModel.EditChannelModules.Statistic;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel;

public class StatisticChannelViewModel : HttpServiceViewModel<StatisticChannel, DataModel>
{
    [NotNull]
    private readonly DispatcherTimer _timer;

    [CanBeNull]
    private ChannelStatus _channelStatus;

    public ChannelStatus ChannelStatus
    {
        get => _channelStatus;
        private set => RaisePropertyChanged(ref _channelStatus, value);
    }

    /// <summary>
    /// Derived from ChannelStatus, so its change is raised by hand after each update.
    /// </summary>
    [CanBeNull]
    public TelreRex.Analytics.SDK.WorkingStatus? WorkingStatusInfo => ChannelStatus?.WorkingStatus;

    public string WorkingStatusDescription => ChannelStatus?.WorkingStatusDescription;

    /// <summary>
    /// Requires Parameter to be a ChannelInfo; it is re-notified on every tick.
    /// </summary>
    public bool OriginalStateChannel => ((ChannelInfo)Parameter).AnalyticsChannel.GetChannelOriginal().IsEnabled;
    
    public StatisticChannelViewModel(AnalyticServiceHttp httpService) : base (httpService)
    {
        _timer = new DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(3)
        };

        _timer.Tick += GetStatisticAsync;
        _timer.Start();
    }

    private async void GetStatisticAsync(object sender, EventArgs eventArgs)
    {
        // An ObjectDisposedException in this block is ignored; other exceptions are not caught.
        try
        {
            // Cleared so that a non-blank value after the request comes from this tick.
            ConnectError = null;

            ServerData serverData = Model.Data.ActiveServer.Data;

            Uri serviceUri = GetServerUri(serverData);

            OnPropertyChanged(nameof(OriginalStateChannel));

            var apiVersion = serverData.ServerInfo.ApiVersion.GetVersion();

            // ConfigureAwait(true) resumes on the dispatcher thread, so the property updates below
            // run on the UI thread.
            var serverStatus = await GetServerStatusAsync(serviceUri, apiVersion).ConfigureAwait(true);
            if (serverStatus?.Channels != null && string.IsNullOrWhiteSpace(ConnectError))
            {
                // Matches the server channel whose ID equals this channel's index.
                var serverChannelStatus = Array.Find(serverStatus.Channels,
                    r => r.AnalyticsChannelID == ((ChannelInfo)Parameter).AnalyticsChannel.Index);

                ChannelStatus = serverChannelStatus.Convert(serverData);

                OnPropertyChanged(nameof(WorkingStatusInfo));
                OnPropertyChanged(nameof(WorkingStatusDescription));
            }
            else if (string.IsNullOrWhiteSpace(ConnectError))
            {
                // Set only when no other error was recorded, keeping the more specific message.
                ConnectError = "Обновить статистику не удалось: ошибка обработки данных";
            }
        }
#pragma warning disable CA1031
        catch (ObjectDisposedException)
        { }
#pragma warning restore CA1031
    }

    public override void Dispose()
    {
        // Detaching the handler and stopping the timer ends the periodic refreshes.
        _timer.Tick -= GetStatisticAsync;
        _timer.Stop();

        base.Dispose();
    }
}
