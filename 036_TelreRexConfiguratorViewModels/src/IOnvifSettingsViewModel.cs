/*
 * A change-notifying ONVIF settings view model that reports unsaved and external changes and a
 * title for its apply command. It applies settings asynchronously, given a Material Design
 * snackbar queue and a cancellation token.
 */
using MaterialDesignThemes.Wpf;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Configurator.ViewModels;

public interface IOnvifSettingsViewModel : INotifyPropertyChanged
{
    bool HasUnsavedChanges { get; }
    bool HasExternalChanges { get; }
    string ApplyCommandTitle { get; }

    Task ExecuteApplySetting(ISnackbarMessageQueue messageQueue, CancellationToken cancellationToken);
}
