/*
 * Controller for live view: it creates a realtime player view model and switches it to the event's
 * source. It returns the player's video cell view model as the cell to show, and CloseAsync closes
 * the player.
 */
using System.Threading.Tasks;
using Catel.MVVM;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    public sealed class RealtimeEventController : EventController
    {
        private SingleRealtimePlayerViewModel _realTimePlayer;

        public RealtimeEventController(AnalyticsEventViewModel analyticsEvent, IViewModelFactory viewModelFactory) : base(analyticsEvent, viewModelFactory)
        {
        }

        public override Task<ViewModelBase> InitializeAsync()
        {
            this._realTimePlayer = ViewModelFactory.CreateViewModel<SingleRealtimePlayerViewModel>();
            _realTimePlayer.SwitchTo(AnalyticsEvent.Source);

            // The returned cell is the player's inner view model, so EventContext closes it
            // separately from the player.
            return Task.FromResult<ViewModelBase>(_realTimePlayer.VideoCellViewModel);
        }

        public override Task CloseAsync()
        {
            // Before InitializeAsync there is no player, and a completed task is returned.
            return _realTimePlayer?.CancelAndCloseViewModelAsync() ?? Task.CompletedTask;
        }
    }
}
