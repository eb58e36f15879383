/*
 * Applies requested settings to a server's two camera adapters and waits until the server reports
 * them. If both already compare equal, it returns at once. Otherwise it copies the values into the
 * fetched settings and applies them. It then awaits a TaskCompletionSource that a
 * Settings.PropertyChanged handler completes once both adapters match, or that the token cancels.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Configurator.SDK.Models.Servers;

public static class CamerasNetworkAdaptersSettingsSetter
{
    public static async Task SetAsync(
        TelreRexServer server,
        VideoServerNetworkAdapterSettings camerasFirstAdapter,
        VideoServerNetworkAdapterSettings camerasSecondAdapter,
        Action<string> trace,
        bool suppressReconnection,
        CancellationToken cancellationToken)
    {
        var serverSettings = server.GetNetworkSettings();

        if (camerasFirstAdapter.Equals(serverSettings.CamerasFirstAdapter) &&
            camerasSecondAdapter.Equals(serverSettings.CamerasSecondAdapter))
        {
            return;
        }

        // RunContinuationsAsynchronously keeps the code after the await, including the
        // unsubscription in finally, from running inline inside the PropertyChanged handler that
        // calls TrySetResult.
        var taskSource = new TaskCompletionSource<object?>(TaskCreationOptions.RunContinuationsAsynchronously);
        void CancellationTokenRegistrationDelegate()
        {
            taskSource.TrySetCanceled();
        } // Не делать лямбду, чтобы была возможность отписаться.
        void OnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            var actualSettings = server.GetNetworkSettings();

            if (camerasFirstAdapter.Equals(actualSettings.CamerasFirstAdapter) &&
                camerasSecondAdapter.Equals(actualSettings.CamerasSecondAdapter))
            {
                taskSource.TrySetResult(null);
            }
        } // Не делать лямбду, чтобы была возможность отписаться.

        // Применяем в уже полученных настройках сервера.
        serverSettings.CamerasFirstAdapter.IsEnabled = camerasFirstAdapter.IsEnabled;
        serverSettings.CamerasFirstAdapter.IsDHCPEnabled = camerasFirstAdapter.IsDHCPEnabled;
        serverSettings.CamerasFirstAdapter.Ip = camerasFirstAdapter.Ip;
        serverSettings.CamerasFirstAdapter.Mask = camerasFirstAdapter.Mask;
        serverSettings.CamerasFirstAdapter.Gateway = camerasFirstAdapter.Gateway;
        serverSettings.CamerasSecondAdapter.IsEnabled = camerasSecondAdapter.IsEnabled;
        serverSettings.CamerasSecondAdapter.IsDHCPEnabled = camerasSecondAdapter.IsDHCPEnabled;
        serverSettings.CamerasSecondAdapter.Ip = camerasSecondAdapter.Ip;
        serverSettings.CamerasSecondAdapter.Mask = camerasSecondAdapter.Mask;
        serverSettings.CamerasSecondAdapter.Gateway = camerasSecondAdapter.Gateway;

        // The handler is subscribed before applying so that a change raised during
        // ApplySettingsAsync is not missed.
        server.Settings.PropertyChanged += OnPropertyChanged;

        var @_ = cancellationToken.Register(CancellationTokenRegistrationDelegate);

        try
        {
            await server.ApplySettingsAsync(serverSettings, trace, suppressReconnection, cancellationToken).ConfigureAwait(false);
            // Only a property change whose fresh settings match both adapters, or cancellation,
            // ends this wait.
            await taskSource.Task.ConfigureAwait(false);
        }
        finally
        {
            server.Settings.PropertyChanged -= OnPropertyChanged;
            // Disposing the registration detaches the cancel callback, so a later cancellation of
            // a long-lived token no longer touches this source.
            await @_.DisposeAsync();
        }
    }
}
