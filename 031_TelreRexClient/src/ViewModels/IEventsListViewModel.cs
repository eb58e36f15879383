using Catel.MVVM;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// List of Alarms
    /// </summary>
    public interface IEventsListViewModel<TEvent> : IViewModel where TEvent : IServerEvent
    {
        #region Commands

        /// <summary>
        /// Воспроизведение в архиве
        /// </summary>
        Command<TEvent> PlayArchiveCommand { get; set; }

        /// <summary>
        /// Разворачивание карточки на полный экран
        /// </summary>
        Command ExpandEventListCellCommand { get; set; }

        #endregion

        #region Properties
        
        /// <summary>
        /// Events shown in the list; TotalEvents is settable apart from it.
        /// </summary>
        EventsCollection<TEvent> Events { get; }
        
        int TotalEvents { get; set; }

        bool IsEventListCellExpanded { get; set; }

        #endregion
    }
}
