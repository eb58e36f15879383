using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The plate recognitions behind the sides of a parking stay.
    /// </summary>
    public static class ParkingAssistant
    {
        /// <summary>
        /// The car event of the side's trace, asked of every active car recognition (those that fail
        /// are skipped); null when the side has no trace or no server knows it.
        /// </summary>
        public static async Task<CarNumberEventViewModel> GetRelatedCarEventViewModelAsync(ParkingEventPropertiesViewModel properties,
            ICarRecognitionService carRecognitionService, IAnalyticsEventsFactory analyticsEventsFactory, CancellationToken cancellationToken)
        {
            if (properties?.IsReal != true)
                return null;

            var request = new GetEventsRequest(new List<string> { properties.TraceID }, true);
            var responses = await carRecognitionService.GetAllActiveRecognizers()
                .Select(x => x.GetEventsAsync(request, cancellationToken))
                .InCompletionOrder()
                .LoadAsync(cancellationToken)
                .ConfigureAwait(false);

            var appearance = responses.SelectMany(x => x.Appearances).FirstOrDefault(x => x != null);
            return appearance == null
                ? null
                : await analyticsEventsFactory.CreateCarEventAsync(appearance, Models.Analytics.EventContext.ArchiveRestrict, cancellationToken).ConfigureAwait(false);
        }
    }
}
