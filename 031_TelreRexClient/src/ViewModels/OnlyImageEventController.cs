/*
 * Controller for event view mode: InitializeAsync synchronously builds an OnlyEventImageViewModel
 * for the event through the factory. CloseAsync has nothing to release, and no record callback is
 * ever invoked.
 */
using System.Threading.Tasks;
using Catel.MVVM;

namespace TelreRex.Client.ViewModels
{
    public sealed class OnlyImageEventController : EventController
    {
        public OnlyImageEventController(AnalyticsEventViewModel analyticsEvent, IViewModelFactory viewModelFactory) : base(analyticsEvent, viewModelFactory)
        {
        }

        public override Task<ViewModelBase> InitializeAsync()
        {
            return Task.FromResult<ViewModelBase>(ViewModelFactory.CreateViewModel<OnlyEventImageViewModel>(AnalyticsEvent));
        }

        public override Task CloseAsync()
        {
            return Task.CompletedTask;
        }
    }
}
