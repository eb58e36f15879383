/*
 * Shows the settings common to a group of video channels: for enabled state, name and location it
 * exposes the value every channel shares, or null when they differ. The constructor creates one
 * common-settings object per channel, computes the three shared values, then subscribes to each
 * channel's PropertyChanged so IsEnabled and ChannelName are recomputed when channels change.
 * Location is computed only at construction. The setter methods write one value into every
 * channel's settings and save them all at once, and Dispose unsubscribes and disposes the
 * per-channel settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel;
using TelreRex.Configurator.SDK.Annotations.Channels.Settings;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings
{
    public class ManyChannelsCommonSettings : NotifyObject, IDisposable
    {
        #region Properties

        private bool? _isEnabled;

        /// <summary>
        /// Null when the channels disagree or the list is empty; refreshed by
        /// ChannelOnPropertyChanged.
        /// </summary>
        public bool? IsEnabled
        {
            get => _isEnabled;
            private set => SetProperty(ref _isEnabled, value);
        }

        private string? _channelName;

        public string? ChannelName
        {
            get => _channelName;
            private set => SetProperty(ref _channelName, value);
        }

        private string? _location;

        /// <summary>
        /// Set only in the constructor: neither the channel handler nor SetLocationNamesAsync
        /// refreshes it.
        /// </summary>
        public string? Location
        {
            get => _location;
            private set => SetProperty(ref _location, value);
        }

        #endregion

        #region Internal data

        private readonly IReadOnlyList<IVideoChannel> _channels;
        /// <summary>
        /// One entry per channel, in the same order as _channels; owned by this object and disposed
        /// in Dispose.
        /// </summary>
        private readonly IReadOnlyList<ChannelCommonSettings> _commonSettings;

        private readonly DisposableToken<IVideoChannel>[] _notifications;

        #endregion

        #region Constructors

        /// <summary>
        /// A null list throws; an empty list leaves all three shared values null.
        /// </summary>
        public ManyChannelsCommonSettings(IReadOnlyList<IVideoChannel> channels)
        {
            _channels = channels ?? throw new ArgumentNullException(nameof(channels));

            _commonSettings = _channels.Select(x => x.CreateCommonSettings()).ToList();

            // Начальные значения общих (для всех каналов) настроек
            IsEnabled = TryGetSameValueOfIsEnabled();
            ChannelName = TryGetSameValueOfChannelName();
            Location = TryGetSameValueOfLocation();

            // Subscriptions are created after the initial values, so the handler only reacts to
            // later changes.
            _notifications = _channels
                .Select(c => new DisposableToken<IVideoChannel>(
                    c,
                    t => t.Instance.PropertyChanged += ChannelOnPropertyChanged,
                    t => t.Instance.PropertyChanged -= ChannelOnPropertyChanged))
                .ToArray();
        }

        #endregion

        public void Dispose()
        {
            foreach (var notification in _notifications)
            {
                notification.Dispose();
            }

            foreach (var commonSettings in _commonSettings)
            {
                commonSettings.Dispose();
            }
        }

        /// <summary>
        /// IsEnabled is not set here; it follows only if the channels raise PropertyChanged for
        /// IsEnabled.
        /// </summary>
        public void EnableChannels()
        {
            foreach (var channel in _channels)
            {
                channel.Enable();
            }
        }

        public void DisableChannels()
        {
            foreach (var channel in _channels)
            {
                channel.Disable();
            }
        }

        /// <summary>
        /// Устанавливает имена каналов
        /// </summary>
        /// <param name="name">Устанавливаемое имя</param>
        /// <param name="cancellationToken">Токен отмены задачи</param>
        /// <param name="trace">Источник диагностического сообщения</param>
        /// <returns>Задача, отражающая состояние обработки сообщений устройства</returns>            
        public Task SetChannelNamesAsync(string? name, CancellationToken cancellationToken, Action<string> trace)
        {
            // Every save is started before any is awaited, so they run concurrently; Task.WhenAll
            // completes once all finish and faults if any save fails. ChannelName is not set here
            // and changes only through the channels' Name notifications.
            var tasks = new List<Task>();
            foreach (var commonSettings in _commonSettings)
            {
                commonSettings.Name = name;
                var task = commonSettings.SaveAsync(trace, cancellationToken);
                tasks.Add(task);
            }
            return Task.WhenAll(tasks);
        }

        /// <summary>
        /// Устанавливает значения полей Расположение для каналов
        /// </summary>
        /// <param name="locationName">Устанавливаемое имя</param>
        /// <param name="cancellationToken">Токен отмены задачи</param>
        /// <param name="trace">Источник диагностического сообщения</param>
        /// <returns>Задача, отражающая состояние обработки сообщений устройства</returns>
        public Task SetLocationNamesAsync(string? locationName, CancellationToken cancellationToken, Action<string> trace)
        {
            // Same pattern as SetChannelNamesAsync, but the shared Location property is left
            // unchanged afterwards.
            var tasks = new List<Task>();
            foreach (var commonSettings in _commonSettings)
            {
                commonSettings.Location = locationName;
                var task = commonSettings.SaveAsync(trace, cancellationToken);
                tasks.Add(task);
            }
            return Task.WhenAll(tasks);
        }

        #region Event handlers

        /// <summary>
        /// Only IsEnabled and Name are handled; other property names are ignored.
        /// </summary>
        private void ChannelOnPropertyChanged(object? sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(IVideoChannel.IsEnabled):
                    IsEnabled = TryGetSameValueOfIsEnabled();
                    break;
                case nameof(IVideoChannel.Name):
                    ChannelName = TryGetSameValueOfChannelName();
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Пытается получить значение связанного с каналом свойства, которая является общей для всех каналов
        /// </summary>
        /// <returns>Если свойства всех каналов установлены в одинаковые значения - возвращает их значение,
        /// иначе - возвращает null</returns>     
        public bool? TryGetSameValueOfIsEnabled()
        {
            // Compares every channel with the first: true, true, false gives null; all true gives
            // true.
            var firstChannel = _channels.FirstOrDefault();
            if (firstChannel == null)
            {
                return null;
            }

            if (!_channels.All(c =>
                c.IsEnabled == firstChannel.IsEnabled))
            {
                return null;
            }

            return firstChannel.IsEnabled;
        }

        /// <summary>
        /// Пытается получить значение связанного с каналом свойства, которая является общей для всех каналов
        /// </summary>
        /// <returns>Если свойства всех каналов установлены в одинаковые значения - возвращает их значение. Если значения всех имен каналов пустые - возвращает пустую строку.
        /// иначе - возвращает null</returns>
        public string? TryGetSameValueOfChannelName()
        {
            var firstChannel = _channels.FirstOrDefault();
            if (firstChannel == null)
            {
                return null;
            }

            // Null and empty names count as the same here: names "" and null give string.Empty,
            // while the ordinal comparison below alone would see them as different. With "" and
            // "A" this branch is skipped and the comparison returns null.
            if (string.IsNullOrEmpty(firstChannel.Name))
            {
                if (_channels.All(x => string.IsNullOrEmpty(x.Name)))
                {
                    return string.Empty;
                }
            }

            if (!_channels.All(x =>
                string.Equals(x.Name, firstChannel.Name, StringComparison.Ordinal)))
            {
                return null;
            }

            return firstChannel.Name;
        }

        /// <summary>
        /// Same rule as for channel names, but the value is read from the per-channel common
        /// settings rather than from the channels.
        /// </summary>
        public string? TryGetSameValueOfLocation()
        {
            var firstSettings = _commonSettings.FirstOrDefault();
            if (firstSettings == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(firstSettings.Location))
            {
                if (_commonSettings.All(x => string.IsNullOrEmpty(x.Location)))
                {
                    return string.Empty;
                }
            }

            if (!_commonSettings.All(x => string.Equals(x.Location, firstSettings.Location, StringComparison.Ordinal)))
            {
                return null;
            }

            return firstSettings.Location;
        }
    }
}
