using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Sets up a server's channel for a camera dropped onto it from the ONVIF discovery list.
/// </summary>
public static class ServerChannelsSetupViewModel
{
    /// <summary>
    /// Points the channel at the camera's ONVIF address with the given credentials, as the unknown
    /// ONVIF model that the server detects through that port, and switches it on in the state in which
    /// it connects to the camera by itself. A failure is shown in the message queue.
    /// </summary>
    public static async Task TryAutoconnectAsync(string address, int port, ICameraModelDescriptionsService modelsDescriptions, Func<Credential> getCredential,
        Action<string> trace, ChannelsItemViewModel channelViewModel, ISnackbarMessageQueue messageQueue, CancellationToken cancellationToken)
    {
        var channel = channelViewModel.Channel;
        try
        {
            var credential = getCredential();
            using var connectionPoint = channel.CreateOnvifConnectionSettings();
            connectionPoint.IP = address;
            connectionPoint.PortOnvif = port;
            connectionPoint.Login = credential.Login;
            connectionPoint.Password = credential.Password;

            using (var settings = channel.CreateManualSettings(modelsDescriptions, connectionPoint.GetCurrentFor, new ChannelManualSettingsReporter(messageQueue, trace)))
            {
                settings.SetModelToUnknowOnvif();
                settings.PortForDetector = port;
                settings.PortOnvif = port;
                if (settings.HasUnsavedChanges)
                    await settings.SaveAsync(trace, cancellationToken);
            }

            if (connectionPoint.HasUnsavedChanges)
                await connectionPoint.SaveAsync(trace, cancellationToken);

            channel.SetAutoConnectToOnvifCameraState();
            channel.Enable();
            channelViewModel.StartCountdown();
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            messageQueue.Enqueue($"{Localization.OnvifCamerasAutoConnectError} {e.Message}");
        }
    }
}
