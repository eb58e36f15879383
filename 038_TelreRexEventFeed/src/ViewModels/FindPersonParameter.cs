using System;
using System.Collections.ObjectModel;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.ViewModels
{
    /// <summary>
    ///  Параметры для поиска лица
    /// </summary>
    public class FindPersonParameter
    {
        /// <summary>
        /// Сведения для поиск
        /// </summary>
        public FaceDetectedEventViewModel Event { get; set; }

        /// <summary>
        /// Признак автоматического поиска
        /// </summary>
        public bool AutoSearch { get; }
        
        /// <summary>
        /// Признак режима поиска
        /// </summary>
        public bool IsFindingMode { get; }

        /// <summary>
        /// Список аналитик для поиска
        /// </summary>
        public ReadOnlyObservableCollection<TrackedAnalyticsChannel> Channels { get; }

        #region .ctor

        /// <summary>
        /// Параметры поиска
        /// </summary>
        public FindPersonParameter(FaceDetectedEventViewModel @event, bool autoSearch, bool isFindingMode, ReadOnlyObservableCollection<TrackedAnalyticsChannel> channels)
        {
            Event = @event;
            AutoSearch = autoSearch;
            IsFindingMode = isFindingMode;
            // Channels is the only argument checked for null; Event may be null and is settable
            // later, while the flags and the channel list are fixed once the object is built.
            Channels = channels ?? throw new ArgumentNullException(nameof(channels));
        }
        #endregion
    }
}
