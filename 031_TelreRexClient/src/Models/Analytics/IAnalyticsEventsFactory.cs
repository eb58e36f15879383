/*
 * Declares how SDK analytics events and archived appearances become view models for the UI. Each
 * builder takes the source record plus an EventContext. Most are asynchronous and accept a
 * CancellationToken, so the caller can abandon a conversion. The alarm, code-info and gesture
 * builders take no token, and one parking builder is synchronous.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.Models.Analytics
{
    public interface IAnalyticsEventsFactory
    {
        /// <summary>
        /// Two overloads build a car view model: this one from a live CarNumberEvent, the next from
        /// a LicensePlateAppearance record.
        /// </summary>
        Task<CarNumberEventViewModel>   CreateCarEventAsync(CarNumberEvent ev, EventContext context, CancellationToken cancellationToken);

        Task<CarNumberEventViewModel>   CreateCarEventAsync(LicensePlateAppearance appearance, EventContext context, CancellationToken cancellationToken);

        /// <summary>
        /// This is the only synchronous builder: the caller supplies the CarProperties itself and
        /// gets the view model back directly.
        /// </summary>
        ParkingViewModel                CreateParkingViewModel(ParkingEvent appearance, EventContext context, CarProperties carProperties);

        /// <summary>
        /// Takes both the ParkingEvent and its LicensePlateAppearance but no token, so the caller
        /// cannot cancel the work.
        /// </summary>
        Task<ParkingViewModel>          CreateParkingViewModelWithoutImageAsync(ParkingEvent @event, EventContext context, LicensePlateAppearance appearance);
        
        Task<ParkingViewModel>          CreateParkingViewModelAsync(ParkingEvent appearance, EventContext context, CancellationToken cancellationToken);

        Task<WagonNumberEventViewModel> CreateWagonEventAsync(WagonNumberEvent wagonEvent, EventContext context,
            CancellationToken cancellationToken);

        Task<FaceDetectedEventViewModel> CreateFaceEventAsync(FaceDetectedEvent faceEvent, EventContext context, CancellationToken cancellationToken = default);

        /// <param name="withPhoto">Нужно ли подгружать фотографию из объекта в архиве</param>
        Task<FaceDetectedEventViewModel> CreateFaceEventAsync(ObjectAppearance appearance, EventContext context, CancellationToken cancellationToken, bool withPhoto = true);

        Task<AnalyticsEventViewModel>   GenericEventAsync(AnalyticsEvent @event, EventContext context, CancellationToken cancellationToken);

        /// <summary>
        /// Like GenericEventAsync, this maps a base AnalyticsEvent to the shared
        /// AnalyticsEventViewModel, but here the token is optional.
        /// </summary>
        Task<AnalyticsEventViewModel>   GetEventViewModelAsync(AnalyticsEvent ev, EventContext context, CancellationToken cancellationToken = default);
        
        Task<CodeEventViewModel>        CreateCodeRecognitionEventAsync(CodeRecognitionEvent codeRecognitionEvent, EventContext context,
            CancellationToken cancellationToken);

        Task<CodeEventViewModel>        CreateCodeRecognitionEventAsync(CodeAppearance appearance, EventContext context,
            CancellationToken cancellationToken);

        Task<CodeAlarmViewModel>        CreateCodeAlarmViewModelAsync(CodeAlarmEvent ev);
        
        Task<CarAlarmViewModel>         CreateCarAlarmViewModelAsync(CarAlarmEvent ev);

        Task<CodeInfoViewModel>         CreateCodeInfoAsync(CodeRecognizedEvent codeEvent);

        /// <summary>
        /// Создает событие для условия распознавания жестов.
        /// </summary>
        Task<GestureConditionEventViewModel> CreateGestureConditionEventAsync(GestureConditionEvent ev, EventContext context);
    }
}
