/*
 * View model for event view mode; it only carries the analytics event, which must not be null.
 */
using System;
using Catel.MVVM;

namespace TelreRex.Client.ViewModels
{
    public sealed class OnlyEventImageViewModel : ViewModelBase
    {
        public AnalyticsEventViewModel EventData { get; }

        public OnlyEventImageViewModel(AnalyticsEventViewModel analyticsEvent)
        {
            EventData = analyticsEvent ?? throw new ArgumentNullException(nameof(analyticsEvent));
        }
    }
}
