/*
 * Tracks license errors across all servers the provider exposes and reports whether any server has
 * one. Each server gets a private observer that listens to that server's diagnostic ErrorsChanged
 * event and keeps a HasLicenseError flag. A Catel ChangeNotificationWrapper forwards the
 * observers' property changes to this class, which recomputes HasAnyServerFatalError and raises
 * ErrorsListChanged with the affected server. Changes to the provider's server collection add,
 * remove or rebuild observers, and a ReaderWriterLockSlim guards the observer list: changes to it
 * take the write lock and the recomputation takes the read lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Catel.Collections;
using Catel.Data;
using TelreRex.Client.SDK;

namespace TelreRex.Client;

public class ServersFatalErrorsWatcher : IDisposable
{
    private readonly IServerProvider _serverProvider;
    private readonly ObservableCollection<ServerErrorsObserver> _observers;
    private readonly ChangeNotificationWrapper _notification;

    private readonly ReaderWriterLockSlim _observersSyncRoot = new ReaderWriterLockSlim();

    public event Action<IServer>? ErrorsListChanged;

    /// <summary>
    /// Starts false even if a server already has errors, because an observer learns its state only
    /// from the next ErrorsChanged event.
    /// </summary>
    public bool HasAnyServerFatalError { get; private set; }

    public ServersFatalErrorsWatcher(IServerProvider serverProvider)
    {
        _serverProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
        _observers = new ObservableCollection<ServerErrorsObserver>(_serverProvider.Servers.Select(s => new ServerErrorsObserver(s)));
        _notification = new ChangeNotificationWrapper(_observers);
        _notification.CollectionItemPropertyChanged += ObserverOnPropertyChanged;

        ((INotifyCollectionChanged)_serverProvider.Servers).CollectionChanged += OnServersCollectionChanged;
    }

    public void Dispose()
    {
        // Handlers are detached before the observers are disposed, so new collection or property
        // events stop reaching this instance during teardown.
        _notification.CollectionItemPropertyChanged -= ObserverOnPropertyChanged;

        ((INotifyCollectionChanged)_serverProvider.Servers).CollectionChanged -= OnServersCollectionChanged;

        _observersSyncRoot.EnterWriteLock();
        foreach (var observer in _observers)
            observer.Dispose();
        _observers.Clear();
        _observersSyncRoot.ExitWriteLock();
    }

    private void OnServersCollectionChanged(object? sender, NotifyCollectionChangedEventArgs args)
    {
        // Replace removes the old servers' observers before adding new ones. Reset and Move both
        // discard every observer and rebuild from the provider's current Servers, since a Reset
        // carries no item lists.
        switch (args.Action)
        {
            case NotifyCollectionChangedAction.Add:
                {
                    _observersSyncRoot.EnterWriteLock();
                    AddServers(args.NewItems!.OfType<IServer>());
                    _observersSyncRoot.ExitWriteLock();
                    break;
                }
            case NotifyCollectionChangedAction.Remove:
                {
                    _observersSyncRoot.EnterWriteLock();
                    RemoveServers(args.OldItems!.OfType<IServer>());
                    _observersSyncRoot.ExitWriteLock();
                    break;
                }
            case NotifyCollectionChangedAction.Replace:
                {
                    _observersSyncRoot.EnterWriteLock();
                    RemoveServers(args.OldItems!.OfType<IServer>());
                    AddServers(args.NewItems!.OfType<IServer>());
                    _observersSyncRoot.ExitWriteLock();
                    break;
                }
            case NotifyCollectionChangedAction.Reset:
            case NotifyCollectionChangedAction.Move:
                {
                    _observersSyncRoot.EnterWriteLock();
                    foreach (var observer in _observers)
                        observer.Dispose();
                    _observers.Clear();
                    AddServers(_serverProvider.Servers);
                    _observersSyncRoot.ExitWriteLock();
                    break;
                }
        }
    }

    private void ObserverOnPropertyChanged(object? sender, PropertyChangedEventArgs args)
    {
        // Only the flag matters here, so a change to LicenseErrors alone is ignored. The aggregate
        // is recomputed over all observers rather than taken from the sender: with two servers
        // flagged and one cleared, it stays true.
        if (args.PropertyName == nameof(ServerErrorsObserver.HasLicenseError))
        {
            _observersSyncRoot.EnterReadLock();
            var anyError = _observers.Any(item => item.HasLicenseError);
            _observersSyncRoot.ExitReadLock();

            HasAnyServerFatalError = anyError;

            var server = ((ServerErrorsObserver)sender!).Server;
            ErrorsListChanged?.Invoke(server);
        }
    }

    private void AddServers(IEnumerable<IServer> @new)
    {
        _observers.AddRange(@new.Select(s => new ServerErrorsObserver(s)));
    }

    private void RemoveServers(IEnumerable<IServer> old)
    {
        // Observers are matched to removed servers through Contains on Server. The matches are
        // copied to an array first because the loop removes from _observers.
        var forDelete = _observers.Where(observer => old.Contains(observer.Server)).ToArray();
        foreach (var observer in forDelete)
        {
            observer.Dispose();
            _observers.Remove(observer);
        }
    }

    private class ServerErrorsObserver : NotifyObject, IDisposable
    {
        private bool _hasLicenseError;
        private IReadOnlyList<string> _licenseErrors;

        public IServer Server { get; }

        public bool HasLicenseError
        {
            get => _hasLicenseError;
            private set => SetProperty(ref _hasLicenseError, value);
        }

        public IReadOnlyList<string> LicenseErrors 
        {
            get => _licenseErrors;
            private set => SetProperty(ref _licenseErrors, value);
        }

        public ServerErrorsObserver(IServer server)
        {
            Server = server;
            Server.Diagnostic.ErrorsChanged += OnErrorsChanged;
        }

        public void Dispose()
        {
            Server.Diagnostic.ErrorsChanged -= OnErrorsChanged;
        }

        private void OnErrorsChanged(object sender, DiagnosticArgs args)
        {
            // Only the first ServerLicenseErrorDescriptor among the reported errors is used, and
            // other error types leave the flag false.
            var licenseErrorDescriptor = args.Errors
                .OfType<ServerLicenseErrorDescriptor>()
                .FirstOrDefault();

            if (licenseErrorDescriptor != null)
            {
                // Messages are stored before the flag is set, so a handler reacting to
                // HasLicenseError becoming true already sees them.
                LicenseErrors = licenseErrorDescriptor.Messages;
                HasLicenseError = true;
            }
            else
            {
                // With no license descriptor the flag clears and the messages become an empty
                // array, not null.
                HasLicenseError = false;
                LicenseErrors = Array.Empty<string>();
            }
        }
    }

}
