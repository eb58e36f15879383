/*
 * Base for editable settings: change flags, disposal, and an async save whose suppressReconnection
 * defaults to false.
 */
using System.ComponentModel;

namespace TelreRex.Configurator.SDK.Models;

public interface ISettings : INotifyPropertyChanged, IDisposable
{
    bool HasUnsavedChanges { get; }
    bool HasExternalChanges { get; }

    Task SaveAsync(Action<string> trace, CancellationToken cancellationToken, bool suppressReconnection = false);
}
