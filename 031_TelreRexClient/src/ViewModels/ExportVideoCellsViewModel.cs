/*
 * Lets the user export recorded archive video for a set of channels over a chosen time interval,
 * either as video files or as PNG archives. Callers supply its inputs through SetChannels,
 * SetCalendarValidDays and SetExportParams. The two commands stay disabled until calendar days
 * exist, at least one channel is set and StartTime is before EndTime. Each command queues a
 * background task for every channel and then raises Close at once, without waiting for those
 * tasks. Each task builds export settings, checks the target directory and the settings, streams
 * the archive through an export task and turns the outcome or its error codes into a localized
 * result template.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using JetBrains.Annotations;
using LazyCache;
using TelreRex.ClientCore.Helpers;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.Codec.Export;
using TelreRex.Codec.Interop;
using TelreRex.Export;
using TelreRex.Play;
using WatermarkInfo = TelreRex.Export.WatermarkInfo;

namespace TelreRex.Client.ViewModels;

public class ExportVideoCellsViewModel : ViewModelBase
{
    #region Fields

    [NotNull] private readonly IBackgroundTaskService _backgroundTaskService;
    [NotNull] private readonly IAppOptions _appOptions;
    [NotNull] private readonly IVideoOptions _videoOptions;
    [NotNull] private readonly IExportTaskProvider _exportTaskProvider;
    [NotNull] private readonly IAppCache _appCache;
    [NotNull] private readonly IBackupChannelService _backupChannelService;
    [NotNull] private readonly IServerProvider _serverProvider;
    /// <summary>
    /// Export destination, re-read from the app options by ExportChannel on every call; ActionAsync
    /// reads this shared field when the task actually runs.
    /// </summary>
    [CanBeNull] private string _filePath;

    /// <summary>
    /// Channels to export, set by SetChannels; while null, both commands stay disabled.
    /// </summary>
    [CanBeNull] private IReadOnlyList<IServerChannel> _channels;

    #endregion

    #region Properties

    /// <summary>
    /// Days the calendar has data for; a null or empty list disables both export commands.
    /// </summary>
    public static readonly PropertyData CalendarValidDaysProperty =
        RegisterProperty<ExportVideoCellsViewModel, IReadOnlyList<DateTime>>(x => x.CalendarValidDays);

    public static readonly PropertyData StartTimeProperty =
        RegisterProperty<ExportVideoCellsViewModel, DateTime?>(x => x.StartTime);

    public static readonly PropertyData EndTimeProperty =
        RegisterProperty<ExportVideoCellsViewModel, DateTime?>(x => x.EndTime);

    public static readonly PropertyData ExportAudioProperty =
        RegisterProperty<ExportVideoCellsViewModel, bool>(x => x.ExportAudio);

    public static readonly PropertyData ExportPngArchiveProperty =
        RegisterProperty<ExportVideoCellsViewModel, bool>(x => x.ExportPngArchive);

    /// <summary>
    /// Recomputed in OnPropertyChanged; true only when both times are set and the start is not
    /// before the end.
    /// </summary>
    public static readonly PropertyData HasTimeErrorProperty =
        RegisterProperty<ExportVideoCellsViewModel, bool>(x => x.HasTimeError);

    public DateTime? StartTime
    {
        get => GetValue<DateTime?>(StartTimeProperty);
        set => SetValue(StartTimeProperty, value);
    }

    public DateTime? EndTime
    {
        get => GetValue<DateTime?>(EndTimeProperty);
        set => SetValue(EndTimeProperty, value);
    }

    public bool ExportAudio
    {
        get => GetValue<bool>(ExportAudioProperty);
        set => SetValue(ExportAudioProperty, value);
    }

    public bool ExportPngArchive
    {
        get => GetValue<bool>(ExportPngArchiveProperty);
        set => SetValue(ExportPngArchiveProperty, value);
    }

    public IReadOnlyList<DateTime> CalendarValidDays
    {
        get => GetValue<IReadOnlyList<DateTime>>(CalendarValidDaysProperty);
        private set => SetValue(CalendarValidDaysProperty, value);
    }

    public bool HasTimeError
    {
        get => GetValue<bool>(HasTimeErrorProperty);
        private set => SetValue(HasTimeErrorProperty, value);
    }

    /// <summary>
    /// Read from the app options on each access rather than stored in the view model.
    /// </summary>
    public bool BetaFeaturesEnabled => _appOptions.BetaFeaturesEnabled;

    #endregion

    #region Commands

    /// <summary>
    /// Exports each channel as video and shares its can-execute check with StartPngExportCommand.
    /// </summary>
    public Command StartExportCommand { get; }

    /// <summary>
    /// Same flow as StartExportCommand but with the PNG archive flag set.
    /// </summary>
    public Command StartPngExportCommand { get; }

    #endregion


    #region Events

    /// <summary>
    /// Raised right after the export tasks are queued so the owning view can close; it does not
    /// mean the exports have finished.
    /// </summary>
    public event EventHandler Close;

    #endregion

    #region Constructors

    /// <summary>
    /// Every dependency is required and a null one throws ArgumentNullException; both commands use
    /// the same CanExecuteStartExportCommand predicate.
    /// </summary>
    public ExportVideoCellsViewModel(IBackgroundTaskService backgroundTaskService, IAppOptions appOptions,
        IVideoOptions videoOptions, IExportTaskProvider exportTaskProvider, IAppCache appCache,
        IBackupChannelService backupChannelService, IServerProvider serverProvider)
    {
        _backgroundTaskService = backgroundTaskService ?? throw new ArgumentNullException(nameof(backgroundTaskService));
        _appOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
        _videoOptions = videoOptions ?? throw new ArgumentNullException(nameof(videoOptions));
        _exportTaskProvider = exportTaskProvider ?? throw new ArgumentNullException(nameof(exportTaskProvider));
        _appCache = appCache ?? throw new ArgumentNullException(nameof(appCache));
        _backupChannelService = backupChannelService ?? throw new ArgumentNullException(nameof(backupChannelService));
        _serverProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));

        StartExportCommand = new Command(StartExport, CanExecuteStartExportCommand);
        StartPngExportCommand = new Command(StartPngExport, CanExecuteStartExportCommand);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Re-queries both commands because their can-execute check depends on whether this list has
    /// any entry.
    /// </summary>
    public void SetCalendarValidDays([NotNull] IReadOnlyList<DateTime> days)
    {
        CalendarValidDays = days;
        StartExportCommand.RaiseCanExecuteChanged();
        StartPngExportCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Assigning StartTime and EndTime goes through OnPropertyChanged, which updates HasTimeError
    /// and the commands; ExportPngArchive is left unchanged.
    /// </summary>
    public void SetExportParams(DateTime from, DateTime to, bool audio)
    {
        StartTime = from;
        EndTime = to;
        ExportAudio = audio;
    }

    /// <summary>
    /// Queues one video export task per channel and closes the dialog immediately; the tasks keep
    /// running in the background service.
    /// </summary>
    private void StartExport()
    {
        foreach (var channel in _channels)
            ExportChannel(channel, false);

        CloseExport();
    }

    /// <summary>
    /// Same as StartExport, except that each task exports a PNG archive instead of a video.
    /// </summary>
    private void StartPngExport()
    {
        foreach (var channel in _channels)
            ExportChannel(channel, true);

        CloseExport();
    }

    /// <summary>
    /// A null list throws; an empty list is accepted but leaves the commands disabled, because
    /// their check needs a count above zero.
    /// </summary>
    public void SetChannels(IReadOnlyList<IServerChannel> channels)
    {
        _channels = channels ?? throw new ArgumentNullException(nameof(channels));
        StartExportCommand.RaiseCanExecuteChanged();
        StartPngExportCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Only builds a background task for one channel and hands it to the service; nothing is
    /// exported here. When no export path is configured, the channel is skipped without any
    /// message.
    /// </summary>
    private void ExportChannel(IServerChannel channel, bool exportAsPngArchive = false)
    {
        _filePath = _appOptions.Paths.ExportMKVPath;
        if (_filePath == null) return;

        // Backslashes in the channel name become spaces, so 'Gate\Front' becomes 'Gate Front'. The
        // cleaned name is used for the task description, the export source and every result.
        var correctChannelName = channel.Name.Replace('\\', ' ');
        var description = new ExportVideoDescription(TelreRex.Client.Localization.Global.Language.ExportArchive,
            correctChannelName ?? "", StartTime, EndTime);
        // The work runs through Task.Run with the context's token, so a task cancelled before it
        // starts never calls ActionAsync.
        var config = new ExportVideoBackgroundTaskConfig(description, ctx =>
                Task.Run(() => ActionAsync(ctx, channel, correctChannelName, exportAsPngArchive), ctx.Token),
            silenceNotification: false);
        _backgroundTaskService.Add(config);
    }

    /// <summary>
    /// Runs one channel export inside a background task in this order: build settings, create the
    /// directory, validate, start the archive source, run the export and translate the result.
    /// Directory and validation problems come back as failure results with localized messages
    /// instead of exceptions.
    /// </summary>
    private async Task<BackgroundTaskResult> ActionAsync(BackgroundTaskContext context, IServerChannel channel,
        string channelName, bool exportAsPngArchive = false)
    {
        // StartTime, EndTime and ExportAudio are read from the view model when the task runs, not
        // when it was queued. The channel's rotation is used only when rotation is enabled in the
        // video options; otherwise the value 0 is cast to RotationMode.
        var exportTaskInfo = new ExportTaskInfo
        {
            FilePath = _filePath,
            StartTime = StartTime,
            EndTime = EndTime,
            RotationMode = (TelreRex.Codec.Export.RotationMode)(_videoOptions.RotateVideo
                ? (int)channel.RotationMode.ToExportRotation()
                : 0),
            ExportPngArchive = exportAsPngArchive
        };

        // The watermark flag and text are taken from the shared WatermarkInfoProvider instance at
        // run time.
        var watermark = new WatermarkInfo(
            WatermarkInfoProvider.Instance.NeedWatermark,
            WatermarkInfoProvider.Instance.WatermarkText);

        // Each creation error is mapped to a localized template, which is then formatted with the
        // file path as argument {0}.
        if (!_exportTaskProvider.EnsureDirectoryCreated(exportTaskInfo, out var creationErrors))
        {
            var errors = creationErrors
                .Select(TranslateDirectoryCreationError)
                .Select(e => string.Format(e, exportTaskInfo.FilePath))
                .ToArray();

            var template = BackgroundTaskResult.ConstructTemplate<MkvExportFailureResultTemplateViewModel>(
                new MkvExportResultTemplateParameter(errors));

            return new FailureBackgroundTaskResult(channelName, template);
        }

        // Validation messages are formatted with the file path in the same way as the directory
        // errors.
        if (!_exportTaskProvider.ValidateInfo(exportTaskInfo, out var validationErrors))
        {
            var errors = validationErrors
                .Select(TranslateValidationError)
                .Select(e => string.Format(e, exportTaskInfo.FilePath))
                .ToArray();

            var template = BackgroundTaskResult.ConstructTemplate<MkvExportFailureResultTemplateViewModel>(
                new MkvExportResultTemplateParameter(errors));

            return new FailureBackgroundTaskResult(channelName ?? "", template);
        }

        // Wraps a new archive subscription on the channel's server in an export source labeled
        // with the channel id, the cleaned name and the server name.
        var source = new ArchiveSourceExportAdapter(
            channel.Server.Archive.CreateSubscription(_backupChannelService, _serverProvider, true),
            channel.ChannelID, channelName, channel.Server.Name);

        // The source starts reading from StartTime with the audio and PNG flags and the background
        // task's token before the export task consumes it.
        source.Start(StartTime!.Value, ExportAudio, exportAsPngArchive, context.Token);

        // The export task is disposed when ActionAsync returns, after its result has been mapped.
        using var task = _exportTaskProvider.CreateExportTask(source, exportTaskInfo, watermark, _appCache);
        // Progress is reported through the background task context so the service can display it.
        var result = await task.Start(context.TaskProgress, context.Token);

        // Maps each export outcome to a background task result; any other result type throws
        // ArgumentOutOfRangeException.
        switch (result)
        {
            case SuccessExportTaskResult successResult:
                var template = BackgroundTaskResult.ConstructTemplate<MkvExportSuccessResultTemplateViewModel>(
                    successResult.File.FullName);
                return new SuccessBackgroundTaskResult(channelName ?? "", template);

            case CanceledExportTaskResult:
                return new CanceledBackgroundTaskResult(TelreRex.Client.Localization.Global.Language.ExportTaskWasCanceled);
            
            // The failure template gets a null parameter when the result carries no errors.
            case FailedExportTaskResult failedResult:
                MkvExportResultTemplateParameter templateParameter = null;
                if (failedResult.HasErrors)
                {
                    var errors = TranslateExportError(failedResult).ToArray();
                    templateParameter = new MkvExportResultTemplateParameter(errors);
                }

                var failureTemplate =
                    BackgroundTaskResult.ConstructTemplate<MkvExportFailureResultTemplateViewModel>(templateParameter);
                return new FailureBackgroundTaskResult(channelName ?? "", failureTemplate);

            // An interval with no recorded data is shown as a failure with a single localized
            // message.
            case NoDataExportTaskResult:
                var dataFailureTemplate =
                    BackgroundTaskResult.ConstructTemplate<MkvExportFailureResultTemplateViewModel>(
                        new MkvExportResultTemplateParameter(new[]
                        {
                            TelreRex.Client.Localization.Global.Language.NoDataForInterval
                        }));

                return new FailureBackgroundTaskResult(channelName ?? "", dataFailureTemplate);

            default:
                throw new ArgumentOutOfRangeException(nameof(result));
        }
    }

    /// <summary>
    /// True only when at least one calendar day is known, at least one channel is set and the
    /// interval is not inverted. For example, StartTime 10:00 with EndTime 09:00 sets HasTimeError
    /// and disables both commands.
    /// </summary>
    private bool CanExecuteStartExportCommand()
    {
        return (CalendarValidDays?.Any() ?? false)
               && (_channels?.Count ?? 0) > 0
               && !HasTimeError;
    }

    private void CloseExport() => OnClose();

    private void OnClose()
    {
        Close?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Yields one message per error code, in order. Several codes share a generic "ended with
    /// error" message that appends the enum name, and UnknownError appends the result's Additional
    /// text. An unlisted code throws during enumeration, that is, while ToArray runs in
    /// ActionAsync.
    /// </summary>
    private static IEnumerable<string> TranslateExportError(FailedExportTaskResult failedResult)
    {
        foreach (var code in failedResult.Errors)
        {
            switch (code)
            {
                case ExportError.BadParameter:
                    yield return "";
                    break;
                case ExportError.EncoderAllocationError:
                case ExportError.IoOperationFailed:
                case ExportError.InternalError:
                case ExportError.BadCodec:
                case ExportError.OperationWasCanceled3:
                case ExportError.OperationWasCanceled5:
                    yield return $"{TelreRex.Client.Localization.Global.Language.ExportTaskEndedWithError}: {code}";
                    break;
                case ExportError.OutOfSpace:
                    yield return TelreRex.Client.Localization.Global.Language.NoEmptyDiskSpace;
                    break;
                case ExportError.AccessDenied:
                    yield return TelreRex.Client.Localization.Global.Language.PermissionError;
                    break;
                case ExportError.UnknownError:
                    yield return TelreRex.Client.Localization.Global.Language.UnknownError + ": " + failedResult.Additional;
                    break;
                case ExportError.InvalidFileName:
                    yield return TelreRex.Client.Localization.Global.Language.BadFileNameError;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Maps each validation error to a localized message; codes not listed fall back to the generic
    /// unknown-error text instead of throwing.
    /// </summary>
    private static string TranslateValidationError(ValidationError error)
    {
        switch (error)
        {
            case ValidationError.FileNameNull:
                return TelreRex.Client.Localization.Global.Language.ExportFilePathSetWrong;
            case ValidationError.StartTimeNull:
                return TelreRex.Client.Localization.Global.Language.ExportStartTimeSetIncorrectly;
            case ValidationError.EndTimeNull:
                return TelreRex.Client.Localization.Global.Language.ExportEndTimeSetIncorrectly;
            case ValidationError.StartTimeMoreThenEndTime:
                return TelreRex.Client.Localization.Global.Language.ExportStartTimeMoreOrEqualEndTime;
            case ValidationError.UnauthorizedAccess:
                return TelreRex.Client.Localization.Global.Language.ExportUnauthorizedAccess;
            case ValidationError.ErrorDuringFileCreation:
                return TelreRex.Client.Localization.Global.Language.ExportCreateFileError;
            default:
                return TelreRex.Client.Localization.Global.Language.UnknownError;
        }
    }

    /// <summary>
    /// Uses the same fallback rule as TranslateValidationError, applied to directory creation
    /// errors.
    /// </summary>
    private static string TranslateDirectoryCreationError(DirectoryCreationError error)
    {
        switch (error)
        {
            case DirectoryCreationError.Unauthorized:
                return TelreRex.Client.Localization.Global.Language.ExportDirectoryCreationUnauthorized;
            case DirectoryCreationError.OtherError:
                return TelreRex.Client.Localization.Global.Language.ExportDirectoryCreationGenericError;
            case DirectoryCreationError.NotFound:
                return TelreRex.Client.Localization.Global.Language.ExportDirectoryCreationNotFound;
            case DirectoryCreationError.BadPath:
                return TelreRex.Client.Localization.Global.Language.ExportDirectoryCreationBadPath;
            default:
                return TelreRex.Client.Localization.Global.Language.UnknownError;
        }
    }

    /// <summary>
    /// Only StartTime and EndTime changes recompute HasTimeError and re-query both commands, and
    /// this happens before the base handler runs. For example, a start and end of 12:00 each counts
    /// as an error, because the check is start &gt;= end.
    /// </summary>
    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(StartTime) || e.PropertyName == nameof(EndTime))
        {
            HasTimeError = StartTime.HasValue && EndTime.HasValue && StartTime >= EndTime;

            StartExportCommand.RaiseCanExecuteChanged();
            StartPngExportCommand.RaiseCanExecuteChanged();
        }

        base.OnPropertyChanged(e);
    }

    #endregion
}
