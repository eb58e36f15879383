using Config.GUI.Helpers.Wpf;
using ConfigGUI.View;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel;

public sealed partial class ConfigMainViewModel
{
    partial void AddServiceMigrationsCommand() => ServiceMigrationsCommand = new CommandHandler(
        () => Open<ServiceMigrations, ServiceMigrationsViewModel>(),
        () => IsSupported(ServerFeatures.IsServiceMigrationSupported));
}
