using MaterialDesignThemes.Wpf;
using TelreRex.Settings;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Shows what an import of a server's configuration skipped or failed on in the page's messages.
/// </summary>
public class ImportReporter(ISnackbarMessageQueue messageQueue) : ServerSettingsImport.IReporter
{
    public void LoadXmlError(Exception exception) => messageQueue.Enqueue($"{Localization.Import_LoadXmlError} {exception.Message}");

    public void FatalFormatError(string message) => messageQueue.Enqueue($"{Localization.Import_FatalFormatError} {message}");

    public void SkipUnexpectedNode(string nodeName) => messageQueue.Enqueue($"{Localization.Import_SkipUnexpectedNode} {nodeName}");

    public void SkipNodeWithoutAttribute(string nodeName, string settingName) => messageQueue.Enqueue($"{Localization.Import_SkipNodeWithoutAttribute} {nodeName}: {settingName}");

    public void SkipMacrosAndEvents(Exception exception) => messageQueue.Enqueue($"{Localization.Import_SkipMacrosAndEvents} {exception.Message}");
}
