/*
 * Extends the error-only reporter with video-source reports. Exceptions and permission,
 * connection-limit and credential failures become messages through the shared AddMessage callback.
 * Cancel and already-connected reports add nothing, and channel enabled and disabled messages are
 * added unless onlyErrors was set.
 */
using System;
using TelreRex.Configurator.SDK.Models.Channels;

namespace TelreRex.Configurator.ViewModels
{
    public class FrameRenderingReporter : OnlyErrorsReporter, IVideoMessageSourceReporter
    {
        private readonly bool _onlyErrors;

        public FrameRenderingReporter(Action<string> addMessage, bool onlyErrors = false) : base(addMessage)
        {
            // When true, only the channel enabled and disabled overrides are silenced; all the
            // error reports below still add messages.
            _onlyErrors = onlyErrors;
        }

        public void Report(Exception exception)
        {
            AddMessage(exception.Message);
        }

        public void ReportCancel()
        {
        }

        public void ReportPermissionError()
        {
            AddMessage("Недостаточно прав для подключения к камере");
        }

        public void ReportAlreadyConnected()
        {
        }

        public void ReportConnectionLimit()
        {
            AddMessage("Достигнут предел числа подключений к камере");
        }

        public void ReportUnauthorizedAccess()
        {
            AddMessage("Неверное имя или пароль для подключения к камере");
        }

        public override void ReportChannelEnabled()
        {
            if (!_onlyErrors)
            {
                AddMessage("Канал включен");
            }
        }

        public override void ReportChannelDisabled()
        {
            if (!_onlyErrors)
            {
                AddMessage("Канал выключен");
            }
        }
    }
}
