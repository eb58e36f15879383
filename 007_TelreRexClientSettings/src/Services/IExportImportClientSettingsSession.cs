/*
 * Defines a disposable session that saves, fetches and deletes named settings profiles as raw byte
 * arrays, with cancellable calls.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.ClientSettings.Services
{
    interface IExportImportClientSettingsSession : IDisposable
    {
        /// <summary>
        /// Being observable, this collection notifies listeners when it changes.
        /// </summary>
        ObservableCollection<string> AvailableProfiles { get; }
        
        Task SaveProfileAsync(string profileName, byte[] data, CancellationToken cancellationToken);
        Task<bool> DeleteProfileAsync(string profile, CancellationToken cancellationToken);
        /// <summary>
        /// The result may be null instead of data.
        /// </summary>
        Task<byte[]?> GetProfileAsync(string profile, CancellationToken cancellationToken);
    }
}
