/*
 * Turns analytics events and recorded appearances into view models for display. Most public
 * methods first resolve the event's source channel through the EventContext and the link service,
 * and return null when VerifyChannel rejects it. The parking, alarm, class-counting, gesture and
 * code-info paths handle the channel differently or skip it. Plate, code and face appearances are
 * first turned into matching SDK events by the static CreateEvent overloads and builders, and are
 * then wrapped like live events. View models are then filled from the dictionary services and get
 * their images decoded through one shared caching decoder. GetEventViewModelAsync is the
 * type-switch entry point that routes any AnalyticsEvent to the right builder.
 */
using System.Runtime.CompilerServices;

namespace TelreRex.Client.Models.Analytics;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel.Services;
using Microsoft.Extensions.Logging;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.ViewModels;
using TelreRex.Play.Decoding;
using TelreRex.UICommon;

/// <summary>
/// Implements IDisposable to release the Lifetime it owns. An owner should dispose the factory once
/// it builds no more view models.
/// </summary>
public class AnalyticsEventsFactory : IAnalyticsEventsFactory, IDisposable
{
    /// <summary>
    /// Stores the injected services and throws ArgumentNullException for a null one among those
    /// assigned with a ?? check. decoderService and dispatcherService instead go straight into the
    /// caching decoder built below.
    /// </summary>
    public AnalyticsEventsFactory(
        IAnalyticsLinkService analyticsLinkService,
        IDispatcherService dispatcherService,
        IAppOptions appOptions,
        IBitmapSourceDecoder decoderService,
        IPersonsDictionaryService personsDictionaryService,
        ICarsDictionaryService carsDictionaryService,
        ICarRecognitionService carRecognitionService,
        IChannelGroupsDictionaryService channelGroupsDictionaryService,
        ICodeGroupsDictionaryService codeGroupsDictionaryService,
        ICodeDictionaryService codeDictionaryService,
        IConditionsDictionaryService conditionsCacheService,
        ILoggerFactory loggerFactory)
    {
        CarRecognitionService = carRecognitionService ?? throw new ArgumentNullException(nameof(carRecognitionService));

        // Every DecodeImagesAsync call in this class receives this single wrapper, so all decoding
        // from one factory instance shares it and whatever cache it keeps.
        DecoderService = new CachingBitmapSourceDecoder(decoderService, dispatcherService);
        AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));
        AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
        PersonsDictionaryService = personsDictionaryService ?? throw new ArgumentNullException(nameof(personsDictionaryService));
        CarsDictionaryService = carsDictionaryService ?? throw new ArgumentNullException(nameof(carsDictionaryService));
        ChannelGroupsDictionaryService = channelGroupsDictionaryService ?? throw new ArgumentNullException(nameof(channelGroupsDictionaryService));
        CodeGroupsDictionaryService = codeGroupsDictionaryService ?? throw new ArgumentNullException(nameof(codeGroupsDictionaryService));
        CodeDictionaryService = codeDictionaryService ?? throw new ArgumentNullException(nameof(codeDictionaryService));
        ConditionsCacheService = conditionsCacheService ?? throw new ArgumentNullException(nameof(conditionsCacheService));
        LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));

        // Logger created under a fixed category name. Its only use here is the parking path, where
        // it is passed into ParkingViewModel.SetSpecificPropertiesAsync.
        TmpLogger = LoggerFactory.CreateLogger("TmpGetCarDataForParkingErrors");
    }

    private ICarRecognitionService CarRecognitionService { get; }
    private IAnalyticsLinkService AnalyticsLinkService { get; }
    private IAppOptions AppOptions { get; }

    private ICarsDictionaryService CarsDictionaryService { get; }
    private IPersonsDictionaryService PersonsDictionaryService { get; }
    private IChannelGroupsDictionaryService ChannelGroupsDictionaryService { get; }
    private ICodeGroupsDictionaryService CodeGroupsDictionaryService { get; }
    private ICodeDictionaryService CodeDictionaryService { get; }
    private IConditionsDictionaryService ConditionsCacheService { get; }

    private Microsoft.Extensions.Logging.ILoggerFactory LoggerFactory { get; }
    private Microsoft.Extensions.Logging.ILogger TmpLogger { get; }
    /// <summary>
    /// Created with the factory and disposed in Dispose.
    /// </summary>
    private Lifetime Lifetime { get; } = new();

    public void Dispose()
    {
        Lifetime.Dispose();
    }

    private IBitmapSourceDecoder DecoderService { get; }

    /// <summary>
    /// Maps a plate appearance to an SDK event by its recognition state. Recognized gives
    /// CarNumberRecognizedEvent, NotRecognized gives CarNumberUnrecognizedEvent and NotFound gives
    /// CarDetectedEvent. Any other state throws NotImplementedException. The three builders copy
    /// the same fields, so only the resulting event type differs.
    /// </summary>
    private static CarNumberEvent CreateEvent(LicensePlateAppearance appearance)
    {
        // State is boxed so that Equals(object, object) compares it with the RecognitionStates
        // value through the boxed value's own Equals.
        if (Equals((object)appearance.State, RecognitionStates.Recognized))
            return CreateRecognizedEvent(appearance);

        if (Equals((object)appearance.State, RecognitionStates.NotRecognized))
            return CreateUnrecognizedEvent(appearance);

        if (Equals((object)appearance.State, RecognitionStates.NotFound))
            return CreateCarDetectedEvent(appearance);

        throw new NotImplementedException();
    }

    /// <summary>
    /// EventName is checked before RecognitionState, so a QR verification appearance never reaches
    /// the state mapping. A non-empty Code gives a recognized QR event, and a null or empty Code
    /// gives an unrecognized one, whatever the state says. Other appearances map Recognized,
    /// NotRecognized and NotFound to code events; any other state throws.
    /// </summary>
    private static ConfidenceEvent CreateEvent(CodeAppearance appearance)
    {
        if (appearance.EventName == "QrVerificationEvent")
        {
            if (!string.IsNullOrEmpty(appearance.Code))
            {
                return CreateQrVerificationRecognizedEvent(appearance);
            }

            return CreateQrVerificationUnrecognizedEvent(appearance);
        }

        if (Equals(appearance.RecognitionState, RecognitionStates.Recognized))
            return CreateCodeRecognizedEvent(appearance);

        if (Equals(appearance.RecognitionState, RecognitionStates.NotRecognized))
            return CreateCodeUnrecognizedEvent(appearance);

        if (Equals(appearance.RecognitionState, RecognitionStates.NotFound))
            return CreateCodeNotFoundEvent(appearance);

        throw new NotImplementedException($"Cannot convert type '{typeof(CodeAppearance)}'!");
    }

    public async Task<CarNumberEventViewModel> CreateCarEventAsync(CarNumberEvent ev, EventContext context, CancellationToken cancellationToken)
    {
        // This channel lookup and access check recur in most builders. A channel that
        // VerifyChannel rejects makes the builder return null instead of a view model.
        var channel = context.FindChannel(ev.Source, AnalyticsLinkService);
        if (!context.VerifyChannel(channel))
        {
            return null;
        }

        // The null-conditional leaves ChannelName null if VerifyChannel accepts a null channel;
        // the same pattern appears in every builder below.
        var carEvent = new CarNumberEventViewModel(ev, AppOptions.MeasurementUnits) { ChannelName = channel?.Name };
        // Both the dictionary lookup and image decoding start before either is awaited, so they
        // run concurrently on the same view model. The result is returned only after both have
        // finished.
        var setTask = carEvent.SetSpecificPropertiesAsync(CarsDictionaryService);
        var decodeTask = carEvent.DecodeImagesAsync(DecoderService, cancellationToken);

        await setTask.ConfigureAwait(false);
        await decodeTask.ConfigureAwait(false);

        return carEvent;
    }

    /// <summary>
    /// Works like the event overload, except the appearance is first turned into an SDK event by
    /// CreateEvent. That call throws for an unsupported recognition state, and it runs only after
    /// the channel check has passed.
    /// </summary>
    public async Task<CarNumberEventViewModel> CreateCarEventAsync(LicensePlateAppearance appearance, EventContext context, CancellationToken cancellationToken)
    {
        var channel = context.FindChannel(appearance.SourceMarker, AnalyticsLinkService);
        if (!context.VerifyChannel(channel))
        {
            return null;
        }

        var ev = CreateEvent(appearance);

        var carEvent = new CarNumberEventViewModel(ev, AppOptions.MeasurementUnits) { ChannelName = channel?.Name };
        var setTask = carEvent.SetSpecificPropertiesAsync(CarsDictionaryService);
        var decodeTask = carEvent.DecodeImagesAsync(DecoderService, cancellationToken);

        await setTask.ConfigureAwait(false);
        await decodeTask.ConfigureAwait(false);

        return carEvent;
    }

    /// <summary>
    /// Unlike most builders, a missing or rejected channel does not abort this one. Enter and exit
    /// channels are resolved independently, and each name stays null when its side is absent, not
    /// found or fails VerifyChannel. For example, an event with an Enter but no Exit gets only the
    /// enter channel name.
    /// </summary>
    public ParkingViewModel CreateParkingViewModel(ParkingEvent appearance, EventContext context, CarProperties carProperties)
    {
        string enterSourceChannel = null;
        if (appearance.Enter?.SourceChannel != null)
        {
            var channel = context.FindChannel(appearance.Enter.SourceChannel, AnalyticsLinkService);
            if (context.VerifyChannel(channel))
            {
                enterSourceChannel = channel?.Name;
            }
        }

        string exitSourceChannel = null;
        if (appearance.Exit?.SourceChannel != null)
        {
            var channel = context.FindChannel(appearance.Exit.SourceChannel, AnalyticsLinkService);
            if (context.VerifyChannel(channel))
            {
                exitSourceChannel = channel?.Name;
            }
        }

        return new ParkingViewModel(appearance, enterSourceChannel, exitSourceChannel, carProperties);
    }

    /// <summary>
    /// Looks up car properties, keyed by CarID and ServerMarker, only when an appearance with a
    /// CarID is supplied; otherwise the view model gets null properties. No recognition service or
    /// image work follows. The await has no ConfigureAwait(false), so it resumes on the caller's
    /// captured context.
    /// </summary>
    public async Task<ParkingViewModel> CreateParkingViewModelWithoutImageAsync(ParkingEvent @event, EventContext context, LicensePlateAppearance appearance)
    {
        CarProperties carProperties = null;
        if (appearance?.CarID != null)
        {
            carProperties = await CarsDictionaryService.FindCarAsync(appearance.CarID, appearance.ServerMarker);
        }
        return CreateParkingViewModel(@event, context, carProperties);
    }

    /// <summary>
    /// Builds with null car properties, then lets the view model fill them itself from the cars
    /// dictionary and the recognition service, honoring cancellation and logging to TmpLogger.
    /// </summary>
    public async Task<ParkingViewModel> CreateParkingViewModelAsync(ParkingEvent appearance, EventContext context, CancellationToken cancellationToken)
    {
        var vm = CreateParkingViewModel(appearance, context, null);

        await vm.SetSpecificPropertiesAsync(CarsDictionaryService, CarRecognitionService, cancellationToken, TmpLogger);
        return vm;
    }

    /// <summary>
    /// Alarm view models skip channel resolution entirely and are always returned. Their properties
    /// are filled from the channel-group and code-group dictionaries.
    /// </summary>
    public async Task<CodeAlarmViewModel> CreateCodeAlarmViewModelAsync(CodeAlarmEvent ev)
    {
        var viewModel = new CodeAlarmViewModel(ev);
        await viewModel.SetSpecificPropertiesAsync(ChannelGroupsDictionaryService, CodeGroupsDictionaryService).ConfigureAwait(false);
        return viewModel;
    }

    /// <summary>
    /// Like the code alarm, but only the channel-group dictionary is consulted.
    /// </summary>
    public async Task<CarAlarmViewModel> CreateCarAlarmViewModelAsync(CarAlarmEvent ev)
    {
        var viewModel = new CarAlarmViewModel(ev);
        await viewModel.SetSpecificPropertiesAsync(ChannelGroupsDictionaryService).ConfigureAwait(false);
        return viewModel;
    }

    /// <summary>
    /// Wagon properties are set synchronously from the event itself before images are decoded; no
    /// dictionary service is involved.
    /// </summary>
    public async Task<WagonNumberEventViewModel> CreateWagonEventAsync(WagonNumberEvent wagonEvent, EventContext context, CancellationToken cancellationToken)
    {
        var channel = context.FindChannel(wagonEvent.Source, AnalyticsLinkService);
        if (!context.VerifyChannel(channel))
        {
            return null;
        }

        var vm = new WagonNumberEventViewModel(wagonEvent, AppOptions.MeasurementUnits) { ChannelName = channel?.Name };
        vm.SetSpecificProperties();
        await vm.DecodeImagesAsync(DecoderService, cancellationToken).ConfigureAwait(false);

        return vm;
    }

    /// <summary>
    /// Images are decoded first, and then GetCodeInfo is awaited with this factory passed in, so
    /// the two steps run in sequence. No verification status is set here, unlike the QR and
    /// appearance overloads.
    /// </summary>
    public async Task<CodeEventViewModel> CreateCodeRecognitionEventAsync(CodeRecognitionEvent codeRecognitionEvent, EventContext context, CancellationToken cancellationToken)
    {
        var channel = context.FindChannel(codeRecognitionEvent.Source, AnalyticsLinkService);
        if (!context.VerifyChannel(channel))
        {
            return null;
        }

        var vm = new CodeEventViewModel(codeRecognitionEvent, AppOptions.MeasurementUnits, codeRecognitionEvent.Confidence) { ChannelName = channel?.Name };
        await vm.DecodeImagesAsync(DecoderService, cancellationToken).ConfigureAwait(false);
        await vm.GetCodeInfo(this);
        return vm;
    }

    public async Task<CodeEventViewModel> CreateCodeRecognitionEventAsync(QrVerificationEvent qrVerificationEvent, EventContext context, CancellationToken cancellationToken)
    {
        var channel = context.FindChannel(qrVerificationEvent.Source, AnalyticsLinkService);
        if (!context.VerifyChannel(channel))
        {
            return null;
        }

        var vm = new CodeEventViewModel(qrVerificationEvent, AppOptions.MeasurementUnits, qrVerificationEvent.Confidence) { ChannelName = channel?.Name };
        // A QR verification event starts in the waiting status, which is set before the awaits.
        vm.SetVerificationStatus(new QrWaitingStatus());
        await vm.DecodeImagesAsync(DecoderService, cancellationToken).ConfigureAwait(false);
        await vm.GetCodeInfo(this);
        return vm;
    }

    /// <summary>
    /// The appearance is converted by CreateEvent, which may throw for an unsupported state. The
    /// view model is always given QrFailStatus, whichever event type the conversion chose, a
    /// recognized code included.
    /// </summary>
    public async Task<CodeEventViewModel> CreateCodeRecognitionEventAsync(CodeAppearance appearance, EventContext context, CancellationToken cancellationToken)
    {
        var channel = context.FindChannel(appearance.SourceMarker, AnalyticsLinkService);
        if (!context.VerifyChannel(channel))
        {
            return null;
        }

        var codeEvent = CreateEvent(appearance);
        // Confidence is read from the converted event. The code builders below set no Confidence,
        // so it holds whatever default that event type gives it.
        var vm = new CodeEventViewModel(codeEvent, AppOptions.MeasurementUnits, codeEvent.Confidence) { ChannelName = channel?.Name };
        vm.SetVerificationStatus(new QrFailStatus());
        await vm.DecodeImagesAsync(DecoderService, cancellationToken).ConfigureAwait(false);
        await vm.GetCodeInfo(this);

        return vm;
    }

    /// <summary>
    /// Frame takes the first number frame, or null when NumberFrames is empty, and Scene is null
    /// when SceneFrame is null. The unrecognized and recognized builders below copy exactly these
    /// fields into their own event types.
    /// </summary>
    private static CarNumberEvent CreateCarDetectedEvent(LicensePlateAppearance appearance)
    {
        var result = new CarDetectedEvent(appearance.SourceMarker, appearance.ServerMarker)
        {
            ID = appearance.ID,
            Timestamp = appearance.StartTime,
            Number = appearance.Number,
            Direction = appearance.Direction,
            Scene = appearance.SceneFrame?.Frame,
            Frame = appearance.NumberFrames.FirstOrDefault()?.Frame,
            Region = appearance.Region,
            WasEdited = appearance.WasModified,
            State = appearance.State,
            Country = appearance.Country,
            CarID = appearance.CarID,
            ObjectClassType = appearance.ClassType,
        };

        return result;
    }
    private static CarNumberEvent CreateUnrecognizedEvent(LicensePlateAppearance appearance)
    {
        var result = new CarNumberUnrecognizedEvent(appearance.SourceMarker, appearance.ServerMarker)
        {
            ID = appearance.ID,
            Timestamp = appearance.StartTime,
            Number = appearance.Number,
            Direction = appearance.Direction,
            Scene = appearance.SceneFrame?.Frame,
            Frame = appearance.NumberFrames.FirstOrDefault()?.Frame,
            Region = appearance.Region,
            WasEdited = appearance.WasModified,
            State = appearance.State,
            Country = appearance.Country,
            CarID = appearance.CarID,
            ObjectClassType = appearance.ClassType,
        };

        return result;
    }

    private static CarNumberEvent CreateRecognizedEvent(LicensePlateAppearance appearance)
    {
        var result = new CarNumberRecognizedEvent(appearance.SourceMarker, appearance.ServerMarker)
        {
            ID = appearance.ID,
            Timestamp = appearance.StartTime,
            Number = appearance.Number,
            Direction = appearance.Direction,
            Scene = appearance.SceneFrame?.Frame,
            Frame = appearance.NumberFrames.FirstOrDefault()?.Frame,
            Region = appearance.Region,
            WasEdited = appearance.WasModified,
            State = appearance.State,
            Country = appearance.Country,
            CarID = appearance.CarID,
            ObjectClassType = appearance.ClassType,
        };

        return result;
    }

    /// <summary>
    /// Only this builder and the recognized QR builder carry the code as Text. The unrecognized and
    /// not-found builders copy just ID, timestamp and scene.
    /// </summary>
    private static CodeRecognitionEvent CreateCodeRecognizedEvent(CodeAppearance appearance)
    {
        var result = new CodeRecognizedEvent(appearance.SourceMarker, appearance.ServerMarker)
        {
            ID = appearance.ID,
            Timestamp = appearance.StartTime,
            Text = appearance.Code,
            Scene = appearance.Scene,
        };

        return result;
    }
    private static CodeUnrecognizedEvent CreateCodeUnrecognizedEvent(CodeAppearance appearance)
    {
        var result = new CodeUnrecognizedEvent(appearance.SourceMarker, appearance.ServerMarker)
        {
            ID = appearance.ID,
            Timestamp = appearance.StartTime,
            Scene = appearance.Scene,
        };

        return result;
    }

    private static CodeNotFoundEvent CreateCodeNotFoundEvent(CodeAppearance appearance)
    {
        var result = new CodeNotFoundEvent(appearance.SourceMarker, appearance.ServerMarker)
        {
            ID = appearance.ID,
            Timestamp = appearance.StartTime,
            Scene = appearance.Scene,
        };

        return result;
    }

    /// <summary>
    /// Reached for QR verification appearances with a non-empty Code, which becomes Text.
    /// </summary>
    private static QrVerificationRecognizedEvent CreateQrVerificationRecognizedEvent(CodeAppearance appearance)
    {
        var result = new QrVerificationRecognizedEvent(appearance.SourceMarker, appearance.ServerMarker)
        {
            ID = appearance.ID,
            Timestamp = appearance.StartTime,
            Text = appearance.Code,
            Scene = appearance.Scene,
        };

        return result;
    }

    /// <summary>
    /// Reached when a QR verification appearance has a null or empty Code, so no Text is set.
    /// </summary>
    private static QrVerificationUnrecognizedEvent CreateQrVerificationUnrecognizedEvent(CodeAppearance appearance)
    {
        var result = new QrVerificationUnrecognizedEvent(appearance.SourceMarker, appearance.ServerMarker)
        {
            ID = appearance.ID,
            Timestamp = appearance.StartTime,
            Scene = appearance.Scene,
        };

        return result;
    }
    /// <summary>
    /// Create view model for face detected event
    /// </summary>
    /// <param name="faceEvent">Source event</param>
    /// <param name="context">Event context</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>
    /// View model or null if source channel is not found
    /// </returns>
    public async Task<FaceDetectedEventViewModel> CreateFaceEventAsync(FaceDetectedEvent faceEvent, EventContext context, CancellationToken cancellationToken)
    {
        var channel = context.FindChannel(faceEvent.Source, AnalyticsLinkService);
        if (!context.VerifyChannel(channel))
        {
            return null;
        }

        // MaxPictureCount is raised to int.MaxValue, the largest value an int holds, so any limit
        // applied through it is effectively lifted.
        var faceEventViewModel = new FaceDetectedEventViewModel(faceEvent, AppOptions.MeasurementUnits)
        {
            MaxPictureCount = int.MaxValue,
            ChannelName = channel?.Name,
        };

        // The person lookup starts before decoding and is awaited after it, so the two overlap.
        var updateEventTask = faceEventViewModel.SetSpecificPropertiesAsync(PersonsDictionaryService);
        await faceEventViewModel.DecodeImagesAsync(DecoderService, cancellationToken).ConfigureAwait(false);
        await updateEventTask.ConfigureAwait(false);
        return faceEventViewModel;
    }

    /// <summary>
    /// Builds one combined view model for a face appearance. A summary event carries the
    /// appearance's data, and one child view model per event from GetEvents is decoded and added.
    /// Only after all children are added are person properties looked up and the fake or modified
    /// marks applied. With withPhoto false a single child without a frame is added.
    /// </summary>
    public async Task<FaceDetectedEventViewModel> CreateFaceEventAsync(ObjectAppearance appearance, EventContext context, CancellationToken cancellationToken, bool withPhoto = true)
    {
        var channel = context.FindChannel(appearance.SourceMarker, AnalyticsLinkService);
        if (!context.VerifyChannel(channel))
        {
            return null;
        }

        // When HasBeenFixed, the summary gets a new FaceRecognitionData that keeps PersonID and
        // Attempted and takes 100 as its second argument. The appearance's own Recognition is left
        // untouched. The child events from GetEvents still carry that original Recognition.
        var recognitionCopy = appearance.Recognition;

        if (recognitionCopy != null)
        {
            if (appearance.HasBeenFixed)
            {
                recognitionCopy = new FaceRecognitionData(recognitionCopy.PersonID, 100, recognitionCopy.Attempted);
            }
        }

        var faceEvent = new FaceDetectedEvent(appearance.SourceMarker, appearance.ServerMarker)
        {
            ID = appearance.ID,
            Timestamp = appearance.StartTime,
            Recognition = recognitionCopy,
            Estimation = appearance.Estimation,
            Attributes = appearance.Attributes,
        };

        var combined = new FaceDetectedEventViewModel(faceEvent, AppOptions.MeasurementUnits) { MaxPictureCount = int.MaxValue, ChannelName = channel?.Name };

        // Children are decoded one at a time in the order GetEvents yields them, and each is added
        // only after its own decode completes.
        foreach (var ev in GetEvents(appearance, withPhoto))
        {
            var vm = new FaceDetectedEventViewModel(ev, AppOptions.MeasurementUnits);
            await vm.DecodeImagesAsync(DecoderService, cancellationToken).ConfigureAwait(false);

            combined.AddEvent(vm);
        }

        // Runs after the loop, so the lookup happens once all children are present.
        await combined.SetSpecificPropertiesAsync(PersonsDictionaryService).ConfigureAwait(false);

        if (appearance.IsFake)
        {
            combined.MarkAsFake();
        }


        if (appearance.HasBeenFixed)
        {
            combined.MarkAsModified();
        }

        return combined;
    }

    /// <summary>
    /// With withPhoto true, returns a lazy Select with one event per frame, carrying that frame and
    /// its confidence. An appearance with no frames therefore yields no events, and the combined
    /// view model gets no children. With withPhoto false, returns exactly one event with no Frame
    /// or Confidence set.
    /// </summary>
    private static IEnumerable<FaceDetectedEvent> GetEvents(ObjectAppearance appearance, bool withPhoto = true)
    {
        if (withPhoto)
        {
            return appearance.Frames.Select(x => new FaceDetectedEvent(appearance.SourceMarker, appearance.ServerMarker)
            {
                ID = appearance.ID,
                Timestamp = appearance.StartTime,
                Recognition = appearance.Recognition,
                Estimation = appearance.Estimation,
                Attributes = appearance.Attributes,
                Frame = x.Frame,
                Confidence = x.Confidence
            });
        }

        var faceEvent = new FaceDetectedEvent(appearance.SourceMarker, appearance.ServerMarker)
        {
            ID = appearance.ID,
            Timestamp = appearance.StartTime,
            Recognition = appearance.Recognition,
            Estimation = appearance.Estimation,
            Attributes = appearance.Attributes,
        };

        return new List<FaceDetectedEvent> { faceEvent };
    }

    /// <summary>
    /// Fallback for event types with no dedicated builder; it adds only the channel name and
    /// decoded images.
    /// </summary>
    public async Task<AnalyticsEventViewModel> GenericEventAsync(AnalyticsEvent ev, EventContext context, CancellationToken cancellationToken)
    {
        var channel = context.FindChannel(ev.Source, AnalyticsLinkService);
        if (!context.VerifyChannel(channel))
        {
            return null;
        }

        var vm = new AnalyticsEventViewModel(ev, AppOptions.MeasurementUnits) { ChannelName = channel?.Name };
        await vm.DecodeImagesAsync(DecoderService, cancellationToken).ConfigureAwait(false);

        return vm;
    }

    public async Task<ChainingEventViewModel> ChainingEventAsync(ConfidenceEvent ev, EventContext context, CancellationToken cancellationToken)
    {
        var channel = context.FindChannel(ev.Source, AnalyticsLinkService);
        if (!context.VerifyChannel(channel))
        {
            return null;
        }

        // The event's Confidence is also passed as a separate constructor argument.
        var vm = new ChainingEventViewModel(ev, AppOptions.MeasurementUnits, ev.Confidence) { ChannelName = channel?.Name };
        await vm.DecodeImagesAsync(DecoderService, cancellationToken).ConfigureAwait(false);

        return vm;
    }

    /// <summary>
    /// Makes no channel lookup; the condition is fetched by ConditionId and OriginalSource. When
    /// the condition is found and its Value differs from the event's ConditionValue, the returned
    /// condition object is updated in place before it is wrapped. For example, a condition holding
    /// 5 and an event reporting 7 leaves the condition at 7. A null condition leaves the view model
    /// without condition info.
    /// </summary>
    public async Task<ClassCountingAlarmEventViewModel> CreateClassCountingAlarmEventAsync(ClassCountingAlarmEvent ev, EventContext context)
    {
        var vm = new ClassCountingAlarmEventViewModel(ev, AppOptions.MeasurementUnits);

        var condition = await ConditionsCacheService.GetConditionAsync(ev.ConditionId, ev.OriginalSource);

        if (condition != null)
        {
            if (condition.Value != ev.ConditionValue)
            {
                condition.UpdateValue(ev.ConditionValue);
            }

            vm.UpdateConditionInfo(new ClassCountingConditionViewModel(condition));
        }

        return vm;
    }

    /// <summary>
    /// Never returns null. A missing channel still yields a view model, flagged through
    /// ChannelNotFounded, and VerifyChannel is not consulted.
    /// </summary>
    public async Task<ClassCountingNotifyEventViewModel> CreateClassCountingNotifyEventAsync(ClassCountingNotifyEvent ev, EventContext context, CancellationToken cancellationToken)
    {
        var channel = context.FindChannel(ev.Source, AnalyticsLinkService);

        // hasChannel is true exactly when no channel was found. That sets ChannelNotFounded to
        // true and skips decoding.
        var hasChannel = channel == null;
        // ChannelName is empty unless the channel exists and CanRealtimeVideo is true, and
        // HasAccess is false when there is no channel. For a found channel without realtime video,
        // ChannelName is empty and HasAccess is false, yet images are still decoded.
        var vm = new ClassCountingNotifyEventViewModel(ev, AppOptions.MeasurementUnits) { ChannelName = channel == null ? "" : channel.CanRealtimeVideo ? channel.Name : "", ChannelNotFounded = hasChannel, HasAccess = (channel?.CanRealtimeVideo ?? false) };

        if (!hasChannel)
        {
            await vm.DecodeImagesAsync(DecoderService, cancellationToken).ConfigureAwait(false);
        }

        return vm;
    }

    /// <summary>
    /// Create view model for api event of union type
    /// </summary>
    /// <param name="ev">Source event</param>
    /// <param name="context">Event creation context</param>
    /// <param name="cancellationToken">Cancel token</param>
    /// <returns>
    /// ViewModel or null if source channel is not found
    /// </returns>
    public async Task<ChainingEventViewModel> UnionEventAsync(ConfidenceEvent ev, EventContext context, CancellationToken cancellationToken)
    {
        var channel = context.FindChannel(ev.Source, AnalyticsLinkService);
        if (!context.VerifyChannel(channel))
        {
            return null;
        }

        // UnionEventViewModel is returned through the ChainingEventViewModel return type.
        // GetEventViewModelAsync routes smoke and fire events here.
        var vm = new UnionEventViewModel(ev, AppOptions.MeasurementUnits, ev.Confidence) { ChannelName = channel?.Name };
        await vm.DecodeImagesAsync(DecoderService, cancellationToken).ConfigureAwait(false);

        return vm;
    }

    /// <summary>
    /// Receives both MaxObjectViolatedEvent and MinObjectViolatedEvent from GetEventViewModelAsync.
    /// </summary>
    public async Task<FigureEventViewModel> UnionRoomControlEventAsync(FigureEvent ev, EventContext context, CancellationToken cancellationToken)
    {
        var channel = context.FindChannel(ev.Source, AnalyticsLinkService);
        if (!context.VerifyChannel(channel))
        {
            return null;
        }

        // The third constructor argument, which the other confidence-based builders fill from the
        // event's Confidence, is fixed at 0 here.
        var vm = new FigureEventViewModel(ev, AppOptions.MeasurementUnits, 0) { ChannelName = channel?.Name };
        await vm.DecodeImagesAsync(DecoderService, cancellationToken).ConfigureAwait(false);

        return vm;
    }

    public async Task<ValuedEventViewModel> CreateClassViolatedEventAsync(ClassViolatedEvent ev, EventContext context, CancellationToken cancellationToken)
    {
        var channel = context.FindChannel(ev.Source, AnalyticsLinkService);
        if (!context.VerifyChannel(channel))
        {
            return null;
        }

        // Every ClassViolatedEvent becomes a MaxClassViolatedEventViewModel, returned as a
        // ValuedEventViewModel.
        var vm = new MaxClassViolatedEventViewModel(ev, AppOptions.MeasurementUnits) { ChannelName = channel?.Name };
        await vm.DecodeImagesAsync(DecoderService, cancellationToken).ConfigureAwait(false);

        return vm;
    }

    /// <summary>
    /// Makes no channel check. The triggered channel groups are resolved before the view model is
    /// built, and the gesture is copied from the event.
    /// </summary>
    public async Task<GestureConditionEventViewModel> CreateGestureConditionEventAsync(GestureConditionEvent ev, EventContext context)
    {
        var triggeredChannelsGroups = await GetChannelGroupsAsync(ev).ConfigureAwait(false);
        return new GestureConditionEventViewModel(ev, AppOptions.MeasurementUnits, ev.Condition, triggeredChannelsGroups) { Gesture = ev.Gesture };
    }

    private async Task<ReadOnlyObservableCollection<ChannelsGroup>> GetChannelGroupsAsync(GestureConditionEvent ev)
    {
        var triggeredChannelsGroups = new ObservableCollection<ChannelsGroup>();

        // ToList starts one lookup per entry of TriggeredChannelsGroups, each paired with the
        // event's OriginalSource, before any is awaited.
        var tasks = ev.TriggeredChannelsGroups.Select(x => ChannelGroupsDictionaryService.GetChannelGroupsAsync(x, ev.OriginalSource)).ToList();

        // Groups are added in the order InCompletionOrder yields the tasks, which need not match
        // the order of TriggeredChannelsGroups. An empty list gives an empty collection.
        foreach (var task in tasks.InCompletionOrder())
        {
            var channelsGroup = await task;
            triggeredChannelsGroups.Add(channelsGroup);
        }

        // The read-only wrapper exposes the groups without allowing the view model to add or
        // remove entries.
        return new ReadOnlyObservableCollection<ChannelsGroup>(triggeredChannelsGroups);

    }

    /// <summary>
    /// Runs synchronously and returns an already completed task. The session takes the channel's
    /// Marker as ConvertedMarkerOfSource. Each event in the session becomes a child view model,
    /// added in the session's order.
    /// </summary>
    public Task<PersonCheckpointSessionViewModel> CreatePersonCheckpointEventAsync(PersonCheckpointSessionEvent ev, EventContext context)
    {
        var channel = context.FindChannel(ev.Source, AnalyticsLinkService);
        if (!context.VerifyChannel(channel))
        {
            return Task.FromResult<PersonCheckpointSessionViewModel>(null);
        }

        var vm = new PersonCheckpointSessionViewModel(ev, AppOptions.MeasurementUnits)
        {
            ConvertedMarkerOfSource = channel?.Marker,
            ChannelName = channel?.Name
        };

        // ToList builds every child before any is added to the session.
        foreach (var x in ev.Events.Select(x => CreateCheckpointFaceDetectedEventAsync(x, channel, context)).ToList())
        {
            vm.AddFaceEvent(x);
        }

        return Task.FromResult(vm);
    }

    /// <summary>
    /// Builds the child synchronously; the context argument is not read.
    /// </summary>
    public PersonCheckpointEventViewModel CreateCheckpointFaceDetectedEventAsync(PersonCheckpointEvent ev, IServerChannel channel, EventContext context)
    {
        return new PersonCheckpointEventViewModel(ev, AppOptions.MeasurementUnits) { ChannelName = channel?.Name };
    }

    /// <summary>
    /// Code details come from the code dictionary, and no channel check is made.
    /// </summary>
    public async Task<CodeInfoViewModel> CreateCodeInfoAsync(CodeRecognizedEvent codeEvent)
    {
        var viewModel = new CodeInfoViewModel(codeEvent);
        await viewModel.SetSpecificPropertiesAsync(CodeDictionaryService).ConfigureAwait(false);
        return viewModel;
    }

    /// <summary>
    /// Handles three checkpoint subtypes. Modify and stop events are checked against their own
    /// Source. A start event is checked against its inner session event's Source and expanded into
    /// a full session view model, the same way as in CreatePersonCheckpointEventAsync. Any other
    /// PersonCheckpointEventBase throws NotImplementedException, and every path returns an already
    /// completed task.
    /// </summary>
    private Task<AnalyticsEventViewModel> CreatePersonCheckpointEventBaseAsync(PersonCheckpointEventBase ev, EventContext context)
    {
        if (ev is ModifyPersonCheckpointEvent ModifyPersonCheckpoint)
        {
            var channel = context.FindChannel(ev.Source, AnalyticsLinkService);
            if (!context.VerifyChannel(channel))
            {
                return Task.FromResult<AnalyticsEventViewModel>(null);
            }

            return Task.FromResult((AnalyticsEventViewModel)new ModifyPersonCheckpointEventViewModel(ModifyPersonCheckpoint, AppOptions.MeasurementUnits) { ChannelName = channel?.Name });
        }

        if (ev is StopPersonCheckpointEvent StopPersonCheckpoint)
        {
            var channel = context.FindChannel(ev.Source, AnalyticsLinkService);
            if (!context.VerifyChannel(channel))
            {
                return Task.FromResult<AnalyticsEventViewModel>(null);
            }

            return Task.FromResult((AnalyticsEventViewModel)new StopPersonCheckpointEventViewModel(StopPersonCheckpoint, AppOptions.MeasurementUnits) { ChannelName = channel?.Name });
        }

        if (ev is StartPersonCheckpointEvent StartPersonCheckpoint)
        {
            var channel = context.FindChannel(StartPersonCheckpoint.Event.Source, AnalyticsLinkService);
            if (!context.VerifyChannel(channel))
            {
                return Task.FromResult<AnalyticsEventViewModel>(null);
            }

            var vm = new PersonCheckpointSessionViewModel(StartPersonCheckpoint.Event, AppOptions.MeasurementUnits)
            {
                ConvertedMarkerOfSource = channel?.Marker,
                ChannelName = channel?.Name
            };

            foreach (var x in StartPersonCheckpoint.Event.Events.Select(x => CreateCheckpointFaceDetectedEventAsync(x, channel, context)).ToList())
            {
                vm.AddFaceEvent(x);
            }

            return Task.FromResult((AnalyticsEventViewModel)vm);
        }

        throw new NotImplementedException();
    }

    /// <summary>
    /// Dispatches by runtime type, and the first matching case wins. Smoke and fire events, which
    /// are ConfidenceEvent instances, must stay above the ConfidenceEvent case, or they would fall
    /// into the chaining builder. A null from a builder, such as for a rejected channel, is passed
    /// straight through.
    /// </summary>
    public async Task<AnalyticsEventViewModel> GetEventViewModelAsync(AnalyticsEvent ev, EventContext context, CancellationToken cancellationToken)
    {
        switch (ev)
        {
            case FaceDetectedEvent faceEvent:
                return await CreateFaceEventAsync(faceEvent, context, cancellationToken).ConfigureAwait(false);
            case CarNumberEvent carNumberEvent:
                return await CreateCarEventAsync(carNumberEvent, context, cancellationToken).ConfigureAwait(false);
            case WagonNumberEvent wagonNumberEvent:
                return await CreateWagonEventAsync(wagonNumberEvent, context, cancellationToken).ConfigureAwait(false);
            case CodeRecognitionEvent codeEvent:
                return await CreateCodeRecognitionEventAsync(codeEvent, context, cancellationToken).ConfigureAwait(false);
            case QrVerificationEvent codeEvent:
                return await CreateCodeRecognitionEventAsync(codeEvent, context, cancellationToken).ConfigureAwait(false);
            case SmokeDetectedEvent smokeDetectedEvent:
                return await UnionEventAsync(smokeDetectedEvent, context, cancellationToken).ConfigureAwait(false);
            case FireDetectedEvent fireDetectedEvent:
                return await UnionEventAsync(fireDetectedEvent, context, cancellationToken).ConfigureAwait(false);
            case MaxObjectViolatedEvent maxObjectViolatedEvent:
                return await UnionRoomControlEventAsync(maxObjectViolatedEvent, context, cancellationToken).ConfigureAwait(false);
            case MinObjectViolatedEvent minObjectViolatedEvent:
                return await UnionRoomControlEventAsync(minObjectViolatedEvent, context, cancellationToken).ConfigureAwait(false);
            // Any ConfidenceEvent not caught by an earlier case is shown as a chaining event.
            case ConfidenceEvent confidenceEvent:
                return await ChainingEventAsync(confidenceEvent, context, cancellationToken).ConfigureAwait(false);
            case ClassCountingAlarmEvent classCountingAlarmEvent:
                // Awaited without ConfigureAwait(false), unlike most neighbouring cases, so it
                // resumes on the captured context.
                return await CreateClassCountingAlarmEventAsync(classCountingAlarmEvent, context);
            case ClassCountingNotifyEvent classCountingNotifyEvent:
                return await CreateClassCountingNotifyEventAsync(classCountingNotifyEvent, context, cancellationToken).ConfigureAwait(false);
            case ClassViolatedEvent classViolatedEvent:
                return await CreateClassViolatedEventAsync(classViolatedEvent, context, cancellationToken).ConfigureAwait(false);
            case PersonCheckpointSessionEvent PersonCheckpointEvent:
                return await CreatePersonCheckpointEventAsync(PersonCheckpointEvent, context).ConfigureAwait(false);
            case PersonCheckpointEventBase PersonCheckpointEventBase:
                return await CreatePersonCheckpointEventBaseAsync(PersonCheckpointEventBase, context).ConfigureAwait(false);
            case GestureConditionEvent gestureConditionEvent:
                // Also awaited without ConfigureAwait(false), so it resumes on the captured
                // context.
                return await CreateGestureConditionEventAsync(gestureConditionEvent, context);
            default:
                // Any type matching no case gets only a channel name and decoded images.
                return await GenericEventAsync(ev, context, cancellationToken).ConfigureAwait(false);
        }
    }
}
