/*
 * Gives an editable view over a server's long-term storage settings, splitting its channels into
 * usual and long-term camera lists. It keeps two copies: an original snapshot read from the server
 * and a working clone that every edit changes. HasUnsavedChanges compares the two, while a
 * server-side watcher triggers a fresh read that sets HasExternalChanges when the server no longer
 * matches the snapshot. Drive counts and the increase and decrease flags are mirrored from the
 * working copy after each edit, and SaveAsync sends the working copy, adopts what the server
 * returns and resets both flags.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel.Data;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Settings;

namespace TelreRex.Configurator.SDK
{
    public class LongTermStorageSettings : NotifyObject, ISettings
    {
        private int _usualDrivesCount;
        private int _longTermDrivesCount;
        private bool _canIncreaseLongTerm;
        private bool _canDecreaseLongTerm;
        private bool _hasUnsavedChanges;
        private bool _hasExternalChanges;

        private readonly TelreRexServer _server;

        private readonly IPropertyWatcher _watcher;

        /// <summary>
        /// Baseline for both change checks; replaced only by SaveAsync.
        /// </summary>
        private TelreRex.Settings.LongTermStorageSettings _settingsOriginal;
        private TelreRex.Settings.LongTermStorageSettings _settingsActual;
        private readonly ObservableCollection<int> _usualCameras;
        private readonly ObservableCollection<int> _longTermCameras;
        public ReadOnlyObservableCollection<int> UsualCameras { get; }
        public ReadOnlyObservableCollection<int> LongTermCameras { get; }

        public int UsualDrivesCount
        {
            get => _usualDrivesCount;
            private set => SetProperty(ref _usualDrivesCount, value);
        }

        public int LongTermDrivesCount
        {
            get => _longTermDrivesCount;
            private set => SetProperty(ref _longTermDrivesCount, value);
        }

        public bool CanIncreaseLongTerm
        {
            get => _canIncreaseLongTerm;
            private set => SetProperty(ref _canIncreaseLongTerm, value);
        }

        public bool CanDecreaseLongTerm
        {
            get => _canDecreaseLongTerm;
            private set => SetProperty(ref _canDecreaseLongTerm, value);
        }

        /// <summary>
        /// Both checks delegate to the working copy, so they reflect unsaved edits.
        /// </summary>
        public bool CanMoveToLongTerm(int numCams)
        {
            return _settingsActual.CanMoveToLongTerm(numCams);
        }

        public bool CanMoveToUsual(int numCams)
        {
            return _settingsActual.CanMoveToUsual(numCams);
        }

        public bool HasUnsavedChanges
        {
            get => _hasUnsavedChanges;
            private set => SetProperty(ref _hasUnsavedChanges, value);
        }

        public bool HasExternalChanges
        {
            get => _hasExternalChanges;
            private set => SetProperty(ref _hasExternalChanges, value);
        }

        public LongTermStorageSettings(TelreRexServer server) 
        {
            _server = server ?? throw new ArgumentNullException(nameof(server));
            _settingsOriginal = _server.GetLongTermStorageSettings();
            _settingsActual = _settingsOriginal.Clone();

            _usualCameras = new();
            _longTermCameras = new();
            UsualCameras = new(_usualCameras);
            LongTermCameras = new(_longTermCameras);

            InitPropertiesFrom(_settingsActual);

            _watcher = TelreRex.Settings.LongTermStorageSettings.CreateWatcher(_server);
            _watcher.PropertyChanged += WatcherOnPropertyChanged;
        }

        /// <summary>
        /// Rebuilds both lists from scratch: each server channel goes to long-term when its bit in
        /// CamerasMask is set, otherwise to usual, in the order the server lists channels.
        /// </summary>
        private void InitPropertiesFrom(TelreRex.Settings.LongTermStorageSettings settings)
        {
            UsualDrivesCount = settings.UsualDrivesCount;
            LongTermDrivesCount = settings.LongTermDrivesCount;
            CanIncreaseLongTerm = settings.CanIncreaseLongTerm;
            CanDecreaseLongTerm = settings.CanDecreaseLongTerm;

            _longTermCameras.Clear();
            _usualCameras.Clear();

            foreach (var channel in _server.Channels)
            {
                if (settings.CamerasMask[channel.ChannelID])
                {
                    _longTermCameras.Add(channel.ChannelID);
                }
                else
                {
                    _usualCameras.Add(channel.ChannelID);
                }
            }
        }

        public void Dispose()
        {
            _watcher.PropertyChanged -= WatcherOnPropertyChanged;
            _watcher.Dispose();
        }

        /// <summary>
        /// If ApplySettingsAsync throws, nothing below runs, so the working copy, the snapshot and
        /// both flags stay as they were. On success the returned settings become the working copy
        /// and a clone of them the new snapshot, so later edits never touch the baseline.
        /// </summary>
        public async Task SaveAsync(Action<string> trace, CancellationToken cancellationToken,
            bool suppressReconnection = false)
        {
            var settings = await _server.ApplySettingsAsync(_settingsActual, trace, suppressReconnection, cancellationToken).ConfigureAwait(false);
            _settingsActual = settings;

            _settingsOriginal = _settingsActual.Clone();
            HasUnsavedChanges = HasExternalChanges = false;
            InitPropertiesFrom(_settingsActual);
        }

        /// <summary>
        /// Does nothing, with no error, when the working copy has no room for one more long-term
        /// camera or the camera is not in the usual list.
        /// </summary>
        public void MoveCamToLongTerm(int camIndex)
        {
            if (!CanMoveToLongTerm(1))
            {
                return;
            }

            if (!_usualCameras.Contains(camIndex))
            {
                return;
            }

            _usualCameras.Remove(camIndex);
            // The insertion point is the count of leading smaller ids, which keeps an ascending
            // list ascending: with long-term [2, 5, 9] and camera 6, TakeWhile yields 2 and 5, so
            // 6 goes in at position 2, giving [2, 5, 6, 9].
            var index = _longTermCameras.TakeWhile(index => index < camIndex).Count();
            _longTermCameras.Insert(index, camIndex);

            // Lists and mask change together so the lists match the working copy that
            // HasUnsavedChanges compares.
            _settingsActual.CamerasMask[camIndex] = true;

            UpdateDrivesProperties();
            CheckForUnsavedChanges();
        }

        public void MoveCamToUsual(int camIndex)
        {
            if (!CanMoveToUsual(1))
            {
                return;
            }

            if (!_longTermCameras.Contains(camIndex))
            {
                return;
            }

            _longTermCameras.Remove(camIndex);
            var index = _usualCameras.TakeWhile(index => index < camIndex).Count();
            _usualCameras.Insert(index, camIndex);

            _settingsActual.CamerasMask[camIndex] = false;

            // When the last long-term camera leaves, EmptyLongTerm clears the working copy's
            // long-term part.
            if (_settingsActual.NumLongTermCams == 0)
            {
                _settingsActual.EmptyLongTerm();
            }

            UpdateDrivesProperties();
            CheckForUnsavedChanges();
        }

        public void IncreaseLongTerm()
        {
            _settingsActual.IncreaseLongTerm();
            UpdateDrivesProperties();
            // HasUnsavedChanges is recomputed only while long-term cameras exist; otherwise it
            // keeps its previous value even though the drive counts changed.
            if (_longTermCameras.Count > 0) CheckForUnsavedChanges();
        }

        public void DecreaseLongTerm()
        {
            _settingsActual.DecreaseLongTerm();
            UpdateDrivesProperties();
            if (_longTermCameras.Count > 0) CheckForUnsavedChanges();
        }

        private void UpdateDrivesProperties()
        {
            UsualDrivesCount = _settingsActual.UsualDrivesCount;
            LongTermDrivesCount = _settingsActual.LongTermDrivesCount;
            CanIncreaseLongTerm = _settingsActual.CanIncreaseLongTerm;
            CanDecreaseLongTerm = _settingsActual.CanDecreaseLongTerm;
        }


        /// <summary>
        /// Each watcher notification triggers a new read of the server settings.
        /// </summary>
        private void WatcherOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            CheckForExternalChanges();
        }

        private void CheckForExternalChanges()
        {
            var external = _server.GetLongTermStorageSettings();
            // Compares with the snapshot, not the working copy, so local edits alone never set
            // this flag.
            HasExternalChanges = !_settingsOriginal.Equals(external);
        }

        private void CheckForUnsavedChanges()
        {
            HasUnsavedChanges = !_settingsOriginal.Equals(_settingsActual);
        }
    }
}
