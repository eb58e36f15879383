/*
 * Base for the per-mode event preview controllers. It holds the event and the view model factory
 * and stores the two record callbacks. It defines InitializeAsync, which returns the view model to
 * display, and CloseAsync, which releases it.
 */
using System;
using System.Threading.Tasks;
using Catel.MVVM;

namespace TelreRex.Client.ViewModels
{
    public abstract class EventController
    {
        public AnalyticsEventViewModel AnalyticsEvent { get; }
        protected IViewModelFactory ViewModelFactory { get; }

        protected EventController(AnalyticsEventViewModel analyticsEvent, IViewModelFactory viewModelFactory)
        {
            AnalyticsEvent = analyticsEvent ?? throw new ArgumentNullException(nameof(analyticsEvent));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        }

        protected Action OnRecordArrived { get; private set; }
        protected Action OnNoRecord { get; private set; }
        /// <summary>
        /// Both callbacks are required and replace any earlier ones; EventContext subscribes before
        /// calling InitializeAsync.
        /// </summary>
        public void Subscribe(Action onRecordArrived, Action onNoRecord)
        {
            OnRecordArrived = onRecordArrived ?? throw new ArgumentNullException(nameof(onRecordArrived));
            OnNoRecord = onNoRecord ?? throw new ArgumentNullException(nameof(onNoRecord));
        }

        public abstract Task<ViewModelBase> InitializeAsync();

        public abstract Task CloseAsync();
    }
}
