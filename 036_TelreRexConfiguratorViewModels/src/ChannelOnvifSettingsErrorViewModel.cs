/*
 * Holds the message shown when loading ONVIF settings fails, picking the text from the exception's
 * type.
 */
using Catel.MVVM;
using TelreRex.Configurator.SDK;
using System;
using System.Threading.Tasks;

namespace TelreRex.Configurator.ViewModels;

public class ChannelOnvifSettingsErrorViewModel : ViewModelBase
{
    public ChannelOnvifSettingsErrorViewModel(Exception exception)
    {
        // Timeouts and cancelled tasks share one localized text instead of showing their own
        // Message.
        if (exception is TimeoutException or TaskCanceledException)
        {
            ErrorMessage = Localization.OnvifAnswerTimeoutError;
            return;
        }

        ErrorMessage = exception.Message;
    }

    public string ErrorMessage { get; }

    public Command RefreshSettingsCommand { get; set; }
}
