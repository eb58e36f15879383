/*
 * Edits the recognized plate of a car event. The user's number, direction and country go as an
 * edit request to the recognition service tied to the event's source. The returned appearance is
 * written back into the event view model, and then its car details are reloaded. The base editor
 * class supplies Number, SelectedDirection and the apply flow; this class adds the country choice
 * and requires one before Apply is allowed.
 */
using Catel.Data;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.ClientCore.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.EventFeed.ViewModels
{
    public class CarEventEditorViewModel : NumberEventEditorViewModel<CarNumberEventViewModel>
    {
        public static readonly PropertyData SelectedCountryProperty = RegisterProperty<CarEventEditorViewModel, Country>(x => x.SelectedCountry);

        public CarEventEditorViewModel(
            EditNumberParameter<CarNumberEventViewModel> editNumberParameter,
            ICarRecognitionService carRecognitionService,
            ICarsDictionaryService carsDictionaryService)
            : base(editNumberParameter)
        {
            CarRecognitionService = carRecognitionService ?? throw new ArgumentNullException(nameof(carRecognitionService));
            CarsDictionaryService = carsDictionaryService ?? throw new ArgumentNullException(nameof(carsDictionaryService));

            // Picks the list entry equal to the event's country. It stays null when the event has
            // none or the list lacks it, which keeps Apply disabled until the user chooses one.
            SelectedCountry = AvailableCountries.FirstOrDefault(x => x.Equals(AnalyticsEvent.Country));
        }

        public Country SelectedCountry
        {
            get { return GetValue<Country>(SelectedCountryProperty); }
            set { SetValue(SelectedCountryProperty, value); }
        }

        public IReadOnlyList<Country> AvailableCountries { get; } = Countries.AllCountries();

        private ICarRecognitionService CarRecognitionService { get; }

        private ICarsDictionaryService CarsDictionaryService { get; }

        private Task<LicensePlateAppearance> ModifyNumberInternalAsync(CarNumberEventViewModel @event, CancellationToken cancellationToken)
        {
            var carRecognition = CarRecognitionService.TryCarRecognition(@event.OriginalSource);
            // Thrown as AnalyticsException so the editor's apply flow shows this message unchanged
            // in Error instead of the generic prefixed one.
            if (carRecognition is null)
            {
                throw new AnalyticsException("Нет подключенных серверов аналитики.");
            }

            // The edit always marks the event as recognized, and a missing direction is sent as
            // Directions.Unknown. Reading the country code relies on CanApply having required a
            // selected country.
            var request = new EditCarNumberRequest()
            {
                ID = @event.ID,
                State = RecognitionStates.Recognized,
                MoveDirection = SelectedDirection ?? Directions.Unknown,
                Number = Number,
                Country = SelectedCountry.Alpha2Name
            };

            return carRecognition.EditEventAsync(request, cancellationToken);
        }

        protected override async Task<EditTextResult> ModifyCoreAsync(CarNumberEventViewModel @event, CancellationToken cancellationToken)
        {
            var editResult = await ModifyNumberInternalAsync(@event, cancellationToken)
                .ConfigureAwait(false);

            @event.UpdateEvent(editResult);
            // Runs after UpdateEvent, so the car details are looked up for the event as it was
            // just updated.
            await @event.SetSpecificPropertiesAsync(CarsDictionaryService)
                .ConfigureAwait(false);

            return new EditTextResult(@event);
        }

        protected override bool IsUnrecognizedEvent() => AnalyticsEvent.State != RecognitionStates.Recognized;
		protected override bool CanApply() => base.CanApply() && SelectedCountry is not null;
	}
}
