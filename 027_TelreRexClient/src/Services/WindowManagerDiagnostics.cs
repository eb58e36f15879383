/*
 * Builds the log text for a window that failed to open. The text lists every screen known to the
 * display service and every window entry in the settings section's CurrentSettings. For each it
 * gives the ID, a primary or state label, and the rectangle as left;top;width;height.
 * CurrentSettings must already be built, or the second loop has nothing to enumerate.
 */
using System.Text;

namespace TelreRex.Client.Services
{
    class WindowManagerDiagnostics
    {
        private readonly WindowSettingsSection _settings;

        public WindowManagerDiagnostics(IDisplayService displayService, WindowSettingsSection settings)
        {
            DisplayService = displayService;
            _settings = settings;
        }

        private IDisplayService DisplayService { get; }

        public string GetLogMessage(string id)
        {
            var log = new StringBuilder();
            // The text is in Russian. This header line reads "error opening window" followed by
            // the id.
            log.AppendLine($"Ошибка открытия окна {id}");
            log.AppendLine("Настройки мониторов:");
            foreach (var screen in DisplayService.Screens)
            {
                log.Append($"ID: {screen.ID} ");
                // Only the primary screen gets a label; other screens show just ID and rectangle.
                if (screen.Primary)
                {
                    log.Append("Основной ");
                }

                log.Append($"({screen.Left};{screen.Top};{screen.Width};{screen.Height})");
                log.AppendLine();
            }

            log.AppendLine("Настройки окон:");
            // Each entry is a window id paired with its settings. The order follows the
            // dictionary's enumeration.
            foreach (var (windowId, windowSettings) in _settings.CurrentSettings)
            {
                log.Append($"ID: {windowId} ");
                // The labels mean maximized, normal and minimized. Any other state value adds no
                // label.
                if(windowSettings.State == System.Windows.WindowState.Maximized)
                {
                    log.Append("Максимизировано ");
                }
                else if(windowSettings.State == System.Windows.WindowState.Normal)
                {
                    log.Append("Нормально ");
                }
                else if(windowSettings.State == System.Windows.WindowState.Minimized)
                {
                    log.Append("Минимизировано ");
                }
                // Open or closed is always written, whatever the state.
                log.Append(windowSettings.IsOpen ? "Открыто " : "Закрыто ");
                log.Append($"({windowSettings.Left};{windowSettings.Top};{windowSettings.Width};{windowSettings.Height})");
                log.AppendLine();
            }

            return log.ToString();
        }
    }
}
