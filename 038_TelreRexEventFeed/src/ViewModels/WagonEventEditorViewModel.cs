/*
 * Edits the number of a wagon event the same way the car editor does, but without a country. The
 * request goes to the wagon recognition service for the event's source, and the returned event is
 * written back into the view model. The result it returns carries no event reference.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.EventFeed.ViewModels
{
    public class WagonEventEditorViewModel : NumberEventEditorViewModel<WagonNumberEventViewModel>
    {
        public WagonEventEditorViewModel(
            EditNumberParameter<WagonNumberEventViewModel> editNumberParameter,
            IWagonRecognitionService wagonRecognitionService)
            : base(editNumberParameter)
        {
            WagonRecognitionService = wagonRecognitionService ?? throw new ArgumentNullException(nameof(wagonRecognitionService));
        }

        private IWagonRecognitionService WagonRecognitionService { get; }

        private Task<WagonNumberEvent> ModifyNumberInternalAsync(WagonNumberEventViewModel @event, CancellationToken cancellationToken)
        {
            // Having no service for this source is reported as an AnalyticsException, so the
            // editor shows the message as it is.
            var carRecognition = WagonRecognitionService.TryWagonRecognition(@event.OriginalSource);
            if (carRecognition is null)
            {
                throw new AnalyticsException("Нет подключенных серверов аналитики.");
            }

            var request = new EditNumberRequest()
            {
                ID = @event.ID,
                State = RecognitionStates.Recognized,
                MoveDirection = SelectedDirection ?? Directions.Unknown,
                Number = Number,
            };

            return carRecognition.EditEventAsync(request, cancellationToken);
        }

		protected override async Task<EditTextResult> ModifyCoreAsync(WagonNumberEventViewModel @event, CancellationToken cancellationToken)
		{
			var editResult = await ModifyNumberInternalAsync(@event, cancellationToken)
				.ConfigureAwait(false);

			@event.UpdateEvent(editResult);
			// Details are refreshed synchronously here, and the returned EditTextResult has a null
			// Event, unlike the car editor's result.
			@event.SetSpecificProperties();

			return new EditTextResult();
		}

		/// <summary>
		/// Unrecognized events may be applied without edits as long as Number is not empty.
		/// </summary>
		protected override bool IsUnrecognizedEvent() => AnalyticsEvent.State != RecognitionStates.Recognized;
    }
}
