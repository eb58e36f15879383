/*
 * Exposes the client's user-facing texts as static string properties, each looked up in a Catel
 * language service under its own property name. Initialize stores the service in one shared static
 * field. After that, each property read passes its own name to GetString. GetString asks the
 * service and falls back to the bare name when no service is set or the service returns null.
 * Nothing is cached, so every read queries the service again, and reads made before Initialize
 * return key names such as "Ok" instead of failing.
 */
#nullable enable
using System;
using System.Runtime.CompilerServices;

namespace TelreRex.Client.Localization;

/// <summary>
/// Only holds the nested Language class here, so call sites read texts as Global.Language.SomeName.
/// Being static, it can't be instantiated or passed as an object. The only state, the service
/// reference, lives in the nested class's static field and is shared by all callers.
/// </summary>
public static class Global
{
    /// <summary>
    /// Maps property names to localized text through one private helper and one static service
    /// reference. Replacing the service in Initialize changes what every later read returns.
    /// Strings that callers already read and kept in their own variables are not updated, because
    /// nothing here pushes changes out.
    /// </summary>
    public static class Language
    {
        /// <summary>
        /// Null until Initialize runs. GetString treats null as "no translation source" and returns
        /// the key name instead of throwing. The field is written only by Initialize and read by
        /// every property. This class does no locking or caching around it, so each read uses
        /// whatever reference was last assigned.
        /// </summary>
        private static Catel.Services.ILanguageService? _languageService;
        
        /// <summary>
        /// Call this before texts are read if translated values are wanted. Reads made earlier do
        /// not fail, they only return key names. It may be called more than once: the last non-null
        /// service wins and later reads resolve through it.
        /// </summary>
        public static void Initialize(Catel.Services.ILanguageService languageService)
        {
            // The ?? throw form checks and assigns in one expression. A null argument throws
            // ArgumentNullException before the assignment, so the previously stored service, or
            // null, stays in place. This method never stores null, so once a service is set,
            // GetString always has something to ask.
            _languageService = languageService ?? throw new ArgumentNullException(nameof(languageService));
        }
        
        /// <summary>
        /// Every property below uses this pattern. The getter calls GetString with no argument, and
        /// the compiler fills in the property name through CallerMemberName. Reading
        /// FreezeVideoCell therefore looks up the key "FreezeVideoCell", and with no service set it
        /// returns "FreezeVideoCell" itself.
        /// </summary>
        public static string FreezeVideoCell => GetString();
        /// <summary>
        /// The key is the property name, so renaming a property, for example EncryptError to
        /// EncryptFailure, still compiles but silently looks up a different resource. The resource
        /// entries must be renamed at the same time, or the raw new identifier appears on screen.
        /// </summary>
        public static string EncryptError => GetString();
        public static string DecryptError => GetString();
        /// <summary>
        /// Underscores are part of the key as written. This property requests
        /// "EnterpriseError_ErrorReadAuthToken" as one string, and nothing here splits a name into
        /// a group and an entry.
        /// </summary>
        public static string EnterpriseError_ErrorReadAuthToken => GetString();
        public static string EnterpriseError_ErrorGetAuthToken => GetString();
        public static string EnterpriseDisconnectionAlarm => GetString();
        public static string EnterpriseVersionParsingError => GetString();
        public static string EnterpriseVersionTooOld => GetString();
        /// <summary>
        /// Each profile-related property is an independent lookup with no shared prefix handling.
        /// Adding another profile text only needs a new property whose name matches a resource
        /// entry exactly. No other registration or table in this class has to change.
        /// </summary>
        public static string ProfileLoadError => GetString();
        public static string ProfileEntryLoadError => GetString();
        public static string ProfileVersionError => GetString();
        public static string ProfileSaveError => GetString();
        public static string ProfileBackupError => GetString();
        public static string ProfileReplaceError => GetString();
        public static string ProfileBeforeSaveError => GetString();
        public static string ProfileDeserializationError => GetString();
        public static string ProfileSerializationError => GetString();
        public static string BackupProfileHasBeenUsed => GetString();
        public static string ProfileRemoveSectionError => GetString();
        /// <summary>
        /// The returned string is whatever the service holds for the key. This class adds no
        /// context such as exception text or a storage path, so a caller that wants to show such
        /// details must combine them with this message itself.
        /// </summary>
        public static string BinaryDataStorageInconsistentStateError => GetString();
        public static string BinaryDataStorageStreamReadError => GetString();
        public static string BinaryDataStorageStreamWriteError => GetString();
        /// <summary>
        /// These properties are read-only and have no backing field, so every access calls the
        /// service again. A dialog that reads AddServerDialogTitle twice makes two lookups. If
        /// Initialize swapped the service between those reads, the two results can differ.
        /// </summary>
        public static string AddServerDialogTitle => GetString();
        public static string PortNotSpecified => GetString();
        /// <summary>
        /// PortNotSpecified, PortUshortRule and PortUshortNumber are three separate keys. This
        /// class validates nothing itself; it only supplies the message text for whichever rule the
        /// caller checks.
        /// </summary>
        public static string PortUshortRule => GetString();
        public static string PortUshortNumber => GetString();
        public static string ServerHasAlreadyBeenAdded => GetString();
        public static string IpAddressNotSpecified => GetString();
        public static string IpAddressWrongSpecified => GetString();
        /// <summary>
        /// Short generic names give equally short keys. Before Initialize, a button bound to Ok
        /// shows "Ok" and one bound to Yes shows "Yes", because the fallback is the key string
        /// itself.
        /// </summary>
        public static string Yes => GetString();
        public static string No => GetString();
        public static string Ok => GetString();
        public static string Cancel => GetString();
        public static string Again => GetString();
        public static string Continue => GetString();
        public static string ToQueue => GetString();
        public static string AccessDenied => GetString();
        /// <summary>
        /// The key is the identifier letter for letter, so the resource entry must carry exactly
        /// the same spelling, "DeleteServerDilaogTitleText". Changing the letters on only the code
        /// side or only the resource side makes the lookup miss and shows the raw name.
        /// </summary>
        public static string DeleteServerDilaogTitleText => GetString();
        public static string DeleteServerDialogBodyText => GetString();
        public static string ReplaceWidgetDialogTitleText => GetString();
        public static string ReplaceWidgetDialogBodyText => GetString();
        public static string DeleteWidgetDilaogBodyText => GetString();
        public static string ClearEventsDilaogTitleText => GetString();
        public static string ClearEventsDilaogBodyText => GetString();
        public static string ClearVideoPanelDialogTitleText => GetString();
        public static string ClearVideoPanelDialogBodyText => GetString();
        public static string DeletePlanDilaogTitleText => GetString();
        public static string DeletePlanDilaogBodyText => GetString();
        /// <summary>
        /// Title and body texts are separate keys even when one dialog always shows both. There is
        /// no combined accessor, so a dialog showing DefaultKeyBindingsTitleText and
        /// DefaultKeyBindingsBodyText makes two independent service calls.
        /// </summary>
        public static string DefaultKeyBindingsTitleText => GetString();
        public static string DefaultKeyBindingsBodyText => GetString();
        public static string DeleteAlarmProfileDialogTitleText => GetString();
        public static string DeleteAlarmProfileDilaogBodyText => GetString();
        public static string AddCameraDialogTitleText => GetString();
        public static string AddCameraDialogBodyText => GetString();
        public static string AddPinDialogTitleText => GetString();
        public static string AddPinDialogBodyText => GetString();
        public static string PinIsNotFound => GetString();
        public static string AddTransitionDialogTitleText => GetString();
        public static string AddTransitionDialogBodyText => GetString();
        public static string DeleteViewDialogTitleText => GetString();
        public static string DeleteViewDialogBodyText => GetString();
        /// <summary>
        /// Declaration order carries no meaning at runtime. Lookups depend only on member names, so
        /// moving, regrouping or sorting these properties changes no result.
        /// </summary>
        public static string BatchExportBodyText => GetString();
        public static string ViewNameMustNotBeEmpty => GetString();
        public static string ViewNameMustBeUnique => GetString();
        public static string DemoServerName => GetString();
        public static string Plan => GetString();
        public static string Copy => GetString();
        public static string View => GetString();
        public static string VideoPanel => GetString();
        public static string VideoPanelDescription => GetString();
        public static string ObjectMap => GetString();
        public static string ObjectMapDescriptor => GetString();
        public static string ObjectMapNameMustNotBeEmpty => GetString();
        public static string ObjectMapNameMustBeUnique => GetString();
        public static string NewFolder => GetString();
        public static string DeleteFolderWithMapsDialogBodyText => GetString();
        public static string DeleteFolderWithMapsDialogTitleText => GetString();
        public static string DeleteArchiveViewTitle => GetString();
        public static string DeleteArchiveViewBody => GetString();
        public static string WorkspaceDefaultName => GetString();
        public static string DeleteWorkspaceTitle => GetString();
        public static string DeleteWorkspaceBody => GetString();
        public static string RenameWorkspaceTitle => GetString();
        public static string RenameWorkspaceBody => GetString();
        /// <summary>
        /// Each name maps to one fixed key, and there is no parameterized accessor. A caller that
        /// needs different texts for different playback failures must pick the property itself, for
        /// example PlayForwardError versus PlayBackwardError.
        /// </summary>
        public static string GetDaysListError => GetString();
        public static string GetDayRecordsError => GetString();
        public static string SetPositionError => GetString();
        public static string PlayForwardError => GetString();
        public static string PlayBackwardError => GetString();
        public static string FrameForwardError => GetString();
        public static string FrameBackError => GetString();
        /// <summary>
        /// CamStream_Audio and StreamType_Audio further down are different keys, "CamStream_Audio"
        /// and "StreamType_Audio". The service resolves each one independently, so the two can hold
        /// different texts.
        /// </summary>
        public static string CamStream_Audio => GetString();
        public static string CamStream_Detector => GetString();
        public static string CamStream_PrimaryVideo => GetString();
        public static string CamStream_SecondaryVideo => GetString();
        public static string ConfirmBgTaskCancelationTitleText => GetString();
        public static string ConfirmBgTaskCancelationDescriptionText => GetString();
        public static string BackgroundTaskText => GetString();
        /// <summary>
        /// The string comes back exactly as stored, with no trimming, joining or formatting applied
        /// here. Any punctuation, line breaks or placeholders in export messages come entirely from
        /// the resource entry.
        /// </summary>
        public static string ExportStartTimeMoreOrEqualEndTime => GetString();
        public static string ExportFilePathSetWrong => GetString();
        public static string ExportTaskCanceled => GetString();
        public static string ExportUnauthorizedAccess => GetString();
        public static string ExportCreateFileError => GetString();
        public static string СouldNotConnectToServer => GetString();
        public static string ExportTaskResultEmptyFile => GetString();
        public static string NoEmptyDiskSpace => GetString();
        public static string BadFileNameError => GetString();
        public static string NoDataForInterval => GetString();
        public static string ExportDirectoryCreationGenericError => GetString();
        public static string ExportDirectoryCreationUnauthorized => GetString();
        public static string ExportDirectoryCreationNotFound => GetString();
        public static string ExportDirectoryCreationBadPath => GetString();
        public static string ErrorOfSelectionFileDirectory => GetString();
        public static string Data => GetString();
        public static string DominationArchiveExport => GetString();
        public static string DominationSnapshot => GetString();
        public static string DominationReport => GetString();
        public static string DominationMap => GetString();
        public static string WagonReport => GetString();
        public static string CarReport => GetString();
        public static string CodeReport => GetString();
        public static string PeopleCounterReport => GetString();
        public static string UniqueVisitorsReport => GetString();
        public static string HeatMapReport => GetString();
        public static string DeviceActivityReport => GetString();
        public static string ParkingReport => GetString();
        public static string PersonReport => GetString();
        public static string LogEventsReport => GetString();
        /// <summary>
        /// C# forbids two members with the same name in one class, so every key produced by this
        /// class is unique. Two differently named properties can never reach the same resource
        /// entry through this mechanism.
        /// </summary>
        public static string ChooseDirectory => GetString();
        public static string ExportStartTimeSetIncorrectly => GetString();
        public static string ExportEndTimeSetIncorrectly => GetString();
        public static string ExportArchive => GetString();
        public static string ExportTaskWasCanceled => GetString();
        public static string ExportTaskEndedWithError => GetString();
        public static string ExportAudio => GetString();
        public static string SaveReportTitle => GetString();
        public static string SaveFrameSnapshotTitle => GetString();
        public static string SaveFrameSnapshotWasFailed => GetString();
        public static string Version => GetString();
        public static string NoArchiveRecord => GetString();
        /// <summary>
        /// Long names with several underscore segments are passed through verbatim.
        /// "EventSearch_ToDateTime_LessOrEqual_FromDateTime" reaches the service as a single key;
        /// it is not a path or a nested lookup.
        /// </summary>
        public static string EventSearch_FromDateTime_SetWrong => GetString();
        public static string EventSearch_ToDateTime_SetWrong => GetString();
        public static string EventSearch_ToDateTime_LessOrEqual_FromDateTime => GetString();
        public static string EventSearch_NoValidDays => GetString();
        public static string EventSearch_FromDateTime_InvalidSelectedDate => GetString();
        public static string EventSearch_ToDateTime_InvalidSelectedDate => GetString();
        /// <summary>
        /// IPCamErrorMessage and the IPCamError_ keys below are unrelated lookups. Reading one does
        /// not load or combine the others.
        /// </summary>
        public static string IPCamErrorMessage => GetString();
        public static string IPCamError_Timeout => GetString();
        /// <summary>
        /// A _Secs variant is its own key, separate from its base name. IPCamError_Timeout and
        /// IPCamError_Timeout_Secs are two lookups, and this class does not derive one text from
        /// the other.
        /// </summary>
        public static string IPCamError_Timeout_Secs => GetString();
        public static string IPCamError_IFrameTimeout => GetString();
        public static string IPCamError_IFrameTimeout_Secs => GetString();
        public static string IPCamError_BufferOverflow => GetString();
        public static string IPCamError_HtmlResponse => GetString();
        public static string IPCamError_PtzHtmlResponse => GetString();
        public static string IPCamError_Unknown => GetString();
        public static string IPCamError_Ptz => GetString();
        public static string IPCamError_SocketCreation => GetString();
        public static string IPCamError_ConnectionFailed => GetString();
        public static string IPCamError_HdrOverflow => GetString();
        public static string IPCamError_FindBoundary_OutOfRange => GetString();
        public static string IPCamError_FindBoundary_NotFound => GetString();
        public static string IPCamError_ReadContentLenght_OutOfRange => GetString();
        public static string IPCamError_MediaTypeUnknown => GetString();
        /// <summary>
        /// The number is only text inside the name: reading Html_404 looks up "Html_404". Nothing
        /// here maps an integer status code to a property, so a caller holding a code must choose
        /// the property itself. Only the codes declared here have accessors: 200–206, 300–305, 307,
        /// 400–415 and 500–505.
        /// </summary>
        public static string Html_200 => GetString();
        public static string Html_201 => GetString();
        public static string Html_202 => GetString();
        public static string Html_203 => GetString();
        public static string Html_204 => GetString();
        public static string Html_205 => GetString();
        public static string Html_206 => GetString();
        public static string Html_300 => GetString();
        public static string Html_301 => GetString();
        public static string Html_302 => GetString();
        public static string Html_303 => GetString();
        public static string Html_304 => GetString();
        public static string Html_305 => GetString();
        public static string Html_307 => GetString();
        public static string Html_400 => GetString();
        public static string Html_401 => GetString();
        public static string Html_402 => GetString();
        public static string Html_403 => GetString();
        public static string Html_404 => GetString();
        public static string Html_405 => GetString();
        public static string Html_406 => GetString();
        public static string Html_407 => GetString();
        public static string Html_408 => GetString();
        public static string Html_409 => GetString();
        public static string Html_410 => GetString();
        public static string Html_411 => GetString();
        public static string Html_412 => GetString();
        public static string Html_413 => GetString();
        public static string Html_414 => GetString();
        public static string Html_415 => GetString();
        public static string Html_500 => GetString();
        public static string Html_501 => GetString();
        public static string Html_502 => GetString();
        public static string Html_503 => GetString();
        public static string Html_504 => GetString();
        public static string Html_505 => GetString();
        /// <summary>
        /// Full and NotFull pairs are distinct keys. The choice between the two variants is made by
        /// the caller; this class only returns whichever one is read.
        /// </summary>
        public static string ServerConnectedFullMessage => GetString();
        public static string ServerConnectedNotFullMessage => GetString();
        public static string ServerDisconnectedFullMessage => GetString();
        public static string ServerDisconnectedNotFullMessage => GetString();
        public static string ServerInvalidCredentialsFullMessage => GetString();
        public static string ServerInvalidCredentialsNotFullMessage => GetString();
        public static string ErrorWhileMapAnalyticsEvent => GetString();
        /// <summary>
        /// Camera state texts are plain lookups. CameraEnabled here and
        /// Event_CameraEnabledLogMessage below are separate keys that the service resolves
        /// independently.
        /// </summary>
        public static string CameraEnabled => GetString();
        public static string CameraDisabled => GetString();
        public static string CameraSignalRestored => GetString();
        public static string CameraAccessEnable => GetString();
        public static string CameraAccessDisable => GetString();
        /// <summary>
        /// Connection and failure texts are static messages. The helper receives only the key,
        /// never an exception or error code, so the same text comes back whatever failure led to
        /// the read.
        /// </summary>
        public static string PlayerConnectionFailError => GetString();
        public static string ServerConnectionFailError => GetString();
        public static string ServerDisconnectError => GetString();
        public static string OperationCanceledError => GetString();
        public static string UnknownError => GetString();
        public static string UnknownErrorFullMessage => GetString();
        public static string Export => GetString();
        public static string SoundWorkError => GetString();
        public static string SoundNoAudioDevice => GetString();
        public static string PlayerConnectError => GetString();
        public static string Server => GetString();
        public static string Channel => GetString();
        public static string ServerDisconnected => GetString();
        public static string UnknownTypeOfVideoStream => GetString();
        public static string EventSourceNotExistAtMoment => GetString();
        /// <summary>
        /// Log message texts are returned unchanged. If a resource entry contains format markers,
        /// the caller has to fill them, because nothing in this class calls string.Format or
        /// substitutes values.
        /// </summary>
        public static string Event_ConnectIpCameraLogMessage => GetString();
        public static string Event_ConnectionFailedIPCamErrorLogMessage => GetString();
        public static string Event_DisconnectIpCameraLogMessage => GetString();
        public static string Event_FindBoundaryNotFoundIPCamErrorLogMessage => GetString();
        public static string Event_FindBoundaryOutOfRangeIPCamErrorLogMessage => GetString();
        public static string Event_HeaderOverflowIPCamErrorLogMessage => GetString();
        public static string Event_HtmlResponseIPCamErrorLogMessage => GetString();
        /// <summary>
        /// StringBranches is looked up like its neighbours, under the key "StringBranches". Its
        /// position among event log names has no effect on the lookup.
        /// </summary>
        public static string StringBranches => GetString();
        public static string Event_MediaTypeUnknownIPCamErrorLogMessage => GetString();
        public static string Event_PtzOperationIPCamErrorLogMessage => GetString();
        public static string Event_ReadContentLenghtOutOfRangeIPCamErrorLogMessage => GetString();
        public static string Event_SocketCreationIPCamErrorLogMessage => GetString();
        public static string Event_TimeoutIPCamErrorLogMessage => GetString();
        public static string Event_TooLargeFrameIPCamErrorLogMessage => GetString();
        public static string Event_UnknownIpCamErrorLogMessage => GetString();
        public static string Event_PtzControlLogMessage => GetString();
        public static string Event_SignalLostLogMessage => GetString();
        public static string Event_SignalRestoreLogMessage => GetString();
        public static string Event_CreateUserLogMessage => GetString();
        public static string Event_DeleteUserLogMessage => GetString();
        public static string Event_EventRaiseLogMessage => GetString();
        public static string Event_ParseErrorLogMessage => GetString();
        public static string Event_StorageFlushLogMessage => GetString();
        public static string Event_UnknownTypeLogMessage => GetString();
        public static string Event_UserLoginLogMessage => GetString();
        public static string Event_UserLogoutLogMessage => GetString();
        public static string Event_TimeOfWaiting => GetString();
        public static string Event_StartingStateOfPin => GetString();
        public static string Event_CameraSettingsChangeLogMessage => GetString();
        public static string Event_CameraOnvifControlLogMessage => GetString();
        public static string Event_CameraAudioSettingsChangeLogMessage => GetString();
        public static string Event_UserSecuritySettingsChangedMessage => GetString();
        public static string Event_UserSettingsChangedMessage => GetString();
        public static string Event_UnknownUserSettingsChangedMessage => GetString();
        public static string Event_ServerAccessSettingsChangedLogMessage => GetString();
        public static string Event_ServerTimezonesSettingsChangedLogMessage => GetString();
        public static string Event_ServerNetworkSettingsChangedLogMessage => GetString();
        public static string Event_ServerRS232SettingsChangedLogMessage => GetString();
        public static string Event_ServerSomeSettingsChangedLogMessage => GetString();
        public static string Event_ServerTimeSettingsChangedLogMessage => GetString();
        public static string Event_ServerTimeSettingsChangedForwardLogMessage => GetString();
        public static string Event_ServerTimeSettingsChangedBackwardLogMessage => GetString();
        public static string Event_HddSataLogMessage => GetString();
        public static string Event_HddSmartLogMessage => GetString();
        public static string Event_MountDiskLogMessage => GetString();
        public static string Event_UnmountDiskLogMessage => GetString();
        public static string Event_ServerStartedLogMessage => GetString();
        public static string Event_ServerRestartedLogMessage => GetString();
        /// <summary>
        /// The prefix text is returned as a bare stored string. Any joining with a setting name or
        /// other message happens at the call site, not here.
        /// </summary>
        public static string Event_TemporarySettingPrefix => GetString();
        public static string Event_HddFailMessage => GetString();
        public static string Event_HddRestoreMessage => GetString();
        public static string Event_OnvifCamerasMasterStartedMessage => GetString();
        public static string Event_OnvifCamerasConflictResolverStartedMessage => GetString();
        public static string Event_OnvifCamerasConflictCreatorStartedMessage => GetString();
        public static string Event_UnknownOnvifCamerasEventMessage => GetString();
        public static string Event_ChangeCameraIPMessage => GetString();
        public static string Event_CameraEnabledLogMessage => GetString();
        public static string Event_CameraDisabledLogMessage => GetString();
        public static string Event_AccessDeniedLogMessage => GetString();
        public static string Event_ReadConfigurationLogMessage => GetString();
        public static string Event_SnapshotTakenLogMessage => GetString();
        /// <summary>
        /// The Event_RtFilter_ names form a group only by convention. Each is a full, independent
        /// key, and no filter logic lives here.
        /// </summary>
        public static string Event_RtFilter_Channels => GetString();
        public static string Event_RtFilter_Log => GetString();
        public static string SomeGPIOChanges => GetString();
        public static string ClosureOutput => GetString();
        public static string ClosureInput => GetString();
        public static string OpeningInput => GetString();
        public static string OpeningOutput => GetString();
        public static string PinHasBeenShorted => GetString();
        public static string PinHasBeenOpened => GetString();
        public static string SomePinsStateHasBeenChanged => GetString();
        public static string NoAnySourceChannelToFindEvents => GetString();
        public static string NoAnySourceServerToFindEvents => GetString();
        /// <summary>
        /// Unit labels are lookups too. Before Initialize, a label bound to Sec shows "Sec" and one
        /// bound to Kbyte shows "Kbyte", since the fallback is the identifier.
        /// </summary>
        public static string Sec => GetString();
        public static string Kbyte => GetString();
        public static string Closure => GetString();
        public static string ClosureInPast => GetString();
        public static string Opening => GetString();
        public static string OpeningInPast => GetString();
        public static string Input => GetString();
        public static string Output => GetString();
        public static string ContactWithAtTheEnd => GetString();
        public static string Contact => GetString();
        /// <summary>
        /// StreamType_ keys give stream labels under names different from the CamStream_ keys
        /// above. Which family a caller reads decides which resource entry it sees.
        /// </summary>
        public static string StreamType_PrimaryVideo => GetString();
        public static string StreamType_SecondaryVideo => GetString();
        public static string StreamType_Audio => GetString();
        public static string StreamType_Detector => GetString();
        public static string ErorrOnChannel => GetString();
        public static string Stream => GetString();
        public static string Details => GetString();
        public static string InPinDefaultName => GetString();
        public static string OutPinDefaultName => GetString();
        public static string LostSignalEventName => GetString();
        public static string RestoreSignalEventName => GetString();
        public static string AlarmEventName => GetString();
        public static string AlarmMonitor_SuitableEventTypeGroupName => GetString();
        public static string AnalyticsEventName => GetString();
        public static string PinConnectedEventName => GetString();
        public static string PinDisconnectedEventName => GetString();
        public static string ShowCameraOrionEventName => GetString();
        /// <summary>
        /// Profile is a single-word key, "Profile". Longer keys that start with Profile, such as
        /// ProfileLoadError, are unrelated lookups rather than children of it.
        /// </summary>
        public static string Profile => GetString();
        public static string AccountSwitchQuestion => GetString();
        public static string AccountSwitchDialogTitle => GetString();
        public static string CancelBackgroundTasksQuestion => GetString();
        public static string AppShutdownQuestion => GetString();
        public static string AppShutdownDialogTitle => GetString();
        public static string DeviceName => GetString();
        public static string Show => GetString();
        public static string NoShow => GetString();
        public static string AddToObjectMap => GetString();
        public static string DeleteFromObjectMap => GetString();
        public static string AddToEventFeed => GetString();
        public static string DeleteFromEventFeed => GetString();
        public static string AddToView => GetString();
        public static string DeleteFromView => GetString();
        public static string AddEventSearchChannel => GetString();
        public static string DeleteEventSearchChannel => GetString();
        public static string SecondaryNetworkAdapterError => GetString();
        public static string PinOwnerDescription => GetString();
        public static string PermissionError => GetString();
        public static string CreateAppropriateView => GetString();
        public static string CameraIsDisabled => GetString();
        public static string StartAudioRecordingError => GetString();
        public static string AudioRecordingError => GetString();
        /// <summary>
        /// Sort options are separate keys, and no sorting happens here. A caller builds its menu by
        /// reading each property it needs, for example SortNameAscending and SortNameDescending.
        /// </summary>
        public static string Sort => GetString();
        public static string SortAscending => GetString();
        public static string SortDescending => GetString();
        public static string SortName => GetString();
        public static string SortChannel => GetString();
        public static string SortNameAscending => GetString();
        public static string SortNameDescending => GetString();
        public static string SortHostAscending => GetString();
        public static string SortHostDescending => GetString();
        public static string CopyProfileDialogTitle => GetString();
        public static string DeleteProfileQuestion => GetString();
        public static string DeleteProfileDialogTitle => GetString();
        public static string ImportProfileDialogTitle => GetString();
        public static string ExportClientSettingsDialogTitle => GetString();
        public static string ImportClientSettingsDialogTitle => GetString();
        public static string ProfileNameNotSpecified => GetString();
        public static string ProfileNameIsRepeated => GetString();
        public static string ProfileNameIsInvalid => GetString();
        /// <summary>
        /// The EventImageTooltip_ prefix is written out in each name and never added implicitly.
        /// The neighbouring FaceDetected and IntrusionEntered are read under unprefixed keys, so a
        /// resource entry for them must not carry the prefix.
        /// </summary>
        public static string EventImageTooltip_UnknownEvent => GetString();
        public static string FaceDetected => GetString();
        public static string IntrusionEntered => GetString();
        public static string IntrusionExited => GetString();
        public static string ObjectLeft => GetString();
        public static string ObjectRemoved => GetString();
        public static string EventImageTooltip_CounterIn => GetString();
        public static string EventImageTooltip_CounterOut => GetString();
        public static string EventImageTooltip_Defocused => GetString();
        public static string EventImageTooltip_Flashed => GetString();
        public static string EventImageTooltip_Darkened => GetString();
        public static string EventImageTooltip_FaceHidden => GetString();
        public static string EventImageTooltip_FakeFaceDetected => GetString();
        public static string EventImageTooltip_FireDetected => GetString();
        public static string EventImageTooltip_HighSpeed => GetString();
        public static string EventImageTooltip_LightsOff => GetString();
        public static string EventImageTooltip_LightsOn => GetString();
        public static string EventImageTooltip_LineCrossedIn => GetString();
        public static string EventImageTooltip_LineCrossedOut => GetString();
        public static string EventImageTooltip_Loitering => GetString();
        public static string EventImageTooltip_LossOfVideo => GetString();
        public static string EventImageTooltip_LoudSound => GetString();
        public static string EventImageTooltip_LowSpeed => GetString();
        public static string EventImageTooltip_SceneChange => GetString();
        public static string EventImageTooltip_SmokeDetected => GetString();
        public static string EventImageTooltip_WrongDirection => GetString();
        public static string EventImageTooltip_FaceIdentified => GetString();
        public static string EventImageTooltip_FaceNotIdentified => GetString();
        public static string EventImageTooltip_FaceExcludeGroups => GetString();
        public static string EventImageTooltip_InactiveArea => GetString();
        public static string EventImageTooltip_ActiveArea => GetString();
        public static string EventImageTooltip_HumanAppeared => GetString();
        public static string EventImageTooltip_HumanObjectType => GetString();
        public static string EventImageTooltip_VehicleAppeared => GetString();
        public static string EventImageTooltip_MotobikeAppeared => GetString();
        public static string EventImageTooltip_BicycleAppeared => GetString();
        public static string EventImageTooltip_BusAppeared => GetString();
        public static string EventImageTooltip_TrainAppeared => GetString();
        public static string EventImageTooltip_PetAppeared => GetString();
        public static string EventImageTooltip_BirdAppeared => GetString();
        public static string EventImageTooltip_StockAppeared => GetString();
        public static string EventImageTooltip_AirplaneAppeared => GetString();
        public static string EventImageTooltip_WeaponAppeared => GetString();
        public static string EventImageTooltip_ObjectAppeared => GetString();
        public static string EventImageTooltip_WagonNumberRecognized => GetString();
        public static string EventImageTooltip_WagonNumberUnrecognized => GetString();
        public static string EventImageTooltip_CarNumberRecognized => GetString();
        public static string EventImageTooltip_NoFaceMaskDetected => GetString();
        public static string EventImageTooltip_NoHardhatDetected => GetString();
        public static string EventImageTooltip_NoTopCoverallsDetected => GetString();
        public static string EventImageTooltip_NoBottomCoverallsDetected => GetString();
        public static string EventImageTooltip_TemperatureDetected => GetString();
        public static string EventImageTooltip_FeverDetected => GetString();
        public static string EventImageTooltip_CarNumberUnrecognized => GetString();
        public static string EventImageTooltip_CarDetected => GetString();
        public static string EventImageTooltip_CarNumberGroup => GetString();
        public static string EventImageTooltip_CarNumberExcludeGroups => GetString();
        public static string EventImageTooltip_CarInParking => GetString();
        public static string EventImageTooltip_CarLeftParking => GetString();
        public static string EventImageTooltip_CarPassageExceededEvent => GetString();
        public static string EventImageTooltip_TextIntegration => GetString();
        public static string EventImageTooltip_HumanInDangerDetected => GetString();
        public static string EventImageTooltip_MinObjectViolated => GetString();
        public static string EventImageTooltip_MaxObjectViolated => GetString();
        public static string EventImageTooltip_DeviceActivated => GetString();
        public static string EventImageTooltip_DeviceInactivated => GetString();
        public static string EventImageTooltip_ObstacleAppeared => GetString();
        public static string EventImageTooltip_ObstacleDisappeared => GetString();
        public static string EventImageTooltip_CodeRecognized => GetString();
        public static string EventImageTooltip_CodeUnrecognized => GetString();
        public static string EventImageTooltip_CodeNotFound => GetString();
        public static string EventImageTooltip_SmokingDetected => GetString();
        public static string EventImageTooltip_FemtoStatus => GetString();
        public static string EventImageTooltip_MaxVolumeViolated => GetString();
        public static string EventImageTooltip_MinVolumeViolated => GetString();
        public static string EventImageTooltip_MaxAreaViolated => GetString();
        public static string EventImageTooltip_MinAreaViolated => GetString();
        public static string EventImageTooltip_MaxHeightViolated => GetString();
        public static string EventImageTooltip_MinHeightViolated => GetString();
        public static string EventImageTooltip_GestureNote => GetString();
        public static string EventImageTooltip_GestureAlarm => GetString();
        public static string EventImageTooltip_GestureHelp => GetString();
        public static string EventImageTooltip_GestureMedical => GetString();
        public static string EventImageTooltip_GestureSOS => GetString();
        public static string EventImageTooltip_GestureDanger => GetString();
        public static string EventImageTooltip_GestureTrouble => GetString();
        public static string EventImageTooltip_GestureFire => GetString();
        public static string EventImageTooltip_GestureReaction => GetString();
        public static string EventImageTooltip_MinClassViolated => GetString();
        public static string EventImageTooltip_MaxClassViolated => GetString();
        public static string EventImageTooltip_PoseDetector => GetString();
        public static string EventImageTooltip_PoseStanding => GetString();
        public static string EventImageTooltip_PoseSquatting => GetString();
        public static string EventImageTooltip_PoseLying => GetString();
        public static string EventImageTooltip_NoProtectiveEquipmentDetector => GetString();
        public static string EventImageTooltip_GlassesEvent => GetString();
        public static string EventImageTooltip_RespiratorEvent => GetString();
        public static string EventImageTooltip_GlovesEvent => GetString();
        public static string EventImageTooltip_BootsEvent => GetString();
        public static string EventImageTooltip_GasMaskEvent => GetString();
        public static string EventImageTooltip_BabushkaEvent => GetString();
        public static string EventImageTooltip_HeadphonesEvent => GetString();
        public static string EventImageTooltip_HelmetEvent => GetString();
        public static string EventImageTooltip_SafetyRopeEvent => GetString();
        /// <summary>
        /// Gesture labels use the Tooltip_Gesture_ prefix, which differs from the
        /// EventImageTooltip_Gesture keys above. For example, "Tooltip_Gesture_HandsUp" and
        /// "EventImageTooltip_GestureAlarm" live under unrelated names.
        /// </summary>
        public static string Tooltip_Gesture_Undefined => GetString();
        public static string Tooltip_Gesture_HandsUp => GetString();
        public static string Tooltip_Gesture_LeftHandUp => GetString();
        public static string Tooltip_Gesture_RightHandUp => GetString();
        public static string Tooltip_Gesture_HandsSide => GetString();
        public static string Tooltip_Gesture_LeftHandSide => GetString();
        public static string Tooltip_Gesture_RightHandSide => GetString();
        public static string Tooltip_Gesture_HandsBent => GetString();
        public static string Tooltip_Gesture_LeftHandBent => GetString();
        public static string Tooltip_Gesture_RightHandBent => GetString();
        public static string Tooltip_Gesture_LeftAngle => GetString();
        public static string Tooltip_Gesture_RightAngle => GetString();
        public static string Tooltip_Gesture_ProfileHandsForward => GetString();
        public static string Tooltip_Gesture_ProfileLeftHandForward => GetString();
        public static string Tooltip_Gesture_ProfileRightHandForward => GetString();
        public static string EventImageTooltip_PhoneFoundEvent => GetString();
        public static string EventImageTooltip_KnifeFoundEvent => GetString();
        public static string EventImageTooltip_GunFoundEvent => GetString();
        public static string EventImageTooltip_StickFoundEvent => GetString();
        public static string EventImageTooltip_ShockerFoundEvent => GetString();
        public static string EventImageTooltip_SprayFoundEvent => GetString();
        public static string EventImageTooltip_BackpackFoundEvent => GetString();
        public static string EventImageTooltip_ArmUnsafeEvent => GetString();
        public static string EventImageTooltip_LegUnsafeEvent => GetString();
        public static string EventImageTooltip_HeadUnsafeEvent => GetString();
        public static string EventImageTooltip_BodyUnsafeEvent => GetString();
        /// <summary>
        /// AlarmEvent and AlarmEventName above are two keys. Reading one never falls back to the
        /// other; a missing entry falls back only to its own name.
        /// </summary>
        public static string AlarmEvent => GetString();
        public static string MotionDetected => GetString();
        public static string FromHost => GetString();
        public static string GetLocalIpAddressFailed => GetString();
        public static string PendingForOrionToBeStarted => GetString();
        public static string ExternalSystemInitializationError => GetString();
        public static string ExternalSystemDeserializationError => GetString();
        public static string ExternalSystemInitializationSuccess => GetString();
        public static string ExternalSystemInitializationBegin => GetString();
        public static string ExternalSystemDestroyBegin => GetString();
        public static string ExternalSystemCommunicationError => GetString();
        public static string SetSettingError => GetString();
        public static string ViewModelForScreenNotFound => GetString();
        public static string ViewModelForWidgetForScreenNotFound => GetString();
        public static string VideoPanel_TryShowChannel_Failed => GetString();
        public static string ScreenNotFound => GetString();
        /// <summary>
        /// Login prompts and validation texts come back as plain strings. No input is checked in
        /// this class; it only provides the wording a caller shows after its own check.
        /// </summary>
        public static string LoginNoSpecified => GetString();
        public static string PasswordNoSpecified => GetString();
        public static string EnterPassword => GetString();
        public static string InvalidPassword => GetString();
        public static string EnterLogin => GetString();
        public static string EnterEnterpriseServerAddress => GetString();
        public static string EnterCarNumber => GetString();
        public static string ModelAlreadyExists => GetString();
        public static string Number => GetString();
        public static string Owner => GetString();
        public static string Source => GetString();
        public static string DateAndTime => GetString();
        public static string Model => GetString();
        public static string Brand => GetString();
        public static string Groups => GetString();
        public static string Color => GetString();
        public static string EnterTime => GetString();
        public static string EnterChannel => GetString();
        public static string ExitTime => GetString();
        public static string ExitChannel => GetString();
        public static string Duration => GetString();
        public static string Country => GetString();
        public static string NowInParking => GetString();
        public static string Direction => GetString();
        public static string DirectionUnknown => GetString();
        public static string DirectionUp => GetString();
        public static string DirectionDown => GetString();
        public static string DirectionLeft => GetString();
        public static string DirectionRight => GetString();
        public static string UnknownPeople => GetString();
        public static string AllUnknown => GetString();
        public static string FirstName => GetString();
        public static string MiddleName => GetString();
        public static string LastName => GetString();
        public static string DefaultWordSeparator => GetString();
        public static string InvalidEventName => GetString();
        /// <summary>
        /// Country names are keys like any other, so Russia reads the resource "Russia". With no
        /// service set, the displayed text equals the identifier.
        /// </summary>
        public static string Russia => GetString();
        public static string Belarus => GetString();
        public static string Ukraine => GetString();
        public static string Kazakhstan => GetString();
        public static string Colombia => GetString();
        public static string Argentina => GetString();
        public static string Poland => GetString();
        public static string Germany => GetString();
        public static string Spain => GetString();
        public static string Taiwan => GetString();
        public static string SuccessExportMap => GetString();
        public static string ErrorExportMap => GetString();
        public static string SuccessImportPlan => GetString();
        public static string ErrorImportPlan => GetString();
        public static string ExportMap => GetString();
        public static string ImportMap => GetString();
        /// <summary>
        /// The text is returned as stored, with no size value inserted. If the message needs a
        /// number of megabytes, the caller must supply it.
        /// </summary>
        public static string FileSizeMoreThenMB => GetString();
        public static string AllKnow => GetString();
        public static string AllPersons => GetString();
        public static string Image => GetString();
        public static string CSVTable => GetString();
        public static string Code => GetString();
        public static string CodeName => GetString();
        public static string ConditionName => GetString();
        public static string ConditionDescription => GetString();
        public static string ConfirmSaveDialogTitle => GetString();
        public static string ConfirmSaveDialogQuestion => GetString();
        public static string UserName => GetString();
        public static string Host => GetString();
        public static string AppEventsMessageHeader => GetString();
        public static string ServerHasNotAnyDisk => GetString();
        public static string ArchiveConnectionsLimit => GetString();
        public static string ServerDisconnectedWhileSearching => GetString();
        /// <summary>
        /// The ObjectType keys are separate from the Appeared keys, for example
        /// "EventImageTooltip_BusObjectType" versus "EventImageTooltip_BusAppeared". They can hold
        /// different wording and are resolved independently.
        /// </summary>
        public static string EventImageTooltip_AirplaneObjectType => GetString();
        public static string EventImageTooltip_VehicleObjectType => GetString();
        public static string EventImageTooltip_BicycleObjectType => GetString();
        public static string EventImageTooltip_BirdObjectType => GetString();
        public static string EventImageTooltip_BusObjectType => GetString();
        public static string EventImageTooltip_MotobikeObjectType => GetString();
        public static string EventImageTooltip_PetObjectType => GetString();
        public static string EventImageTooltip_StockObjectType => GetString();
        public static string EventImageTooltip_TrainObjectType => GetString();
        public static string EventImageTooltip_WeaponObjectType => GetString();
        public static string ProfileChangedDialogTitle => GetString();
        public static string AppRestartInfo_ProfileChanged => GetString();
        public static string LocalProvider => GetString();
        public static string NoAccessToServer => GetString();
        public static string CurrentServerIsNotVideoserver => GetString();
        public static string NoUserEventOnServer => GetString();
        /// <summary>
        /// This property takes no arguments and does no substitution. It returns only the stored
        /// template text, and any filling-in is left to the caller.
        /// </summary>
        public static string UserEventCallRequestedTemplate => GetString();
        public static string DefaultSound => GetString();
        public static string CustomSounds => GetString();
        public static string SoundRemoval => GetString();
        public static string SoundDeleteConfirmation => GetString();
        public static string CloseChannelsLogMessage => GetString();
        public static string ServerPoint => GetString();
        public static string IncorrectInput => GetString();
        public static string Classical => GetString();
        public static string Zones => GetString();
        public static string Default => GetString();
        public static string CarAlarmEvent => GetString();
        public static string BackupRecordMessageTemplate => GetString();
        public static string BackupRecordDialogOpenInstruction => GetString();
        public static string OrionDisconnectionAlarm => GetString();
        public static string OrionIsConnectedNotification => GetString();
        /// <summary>
        /// Active Directory error texts are static messages. Nothing here queries a directory; each
        /// property only returns the text stored under its full name.
        /// </summary>
        public static string WorkingWithActiveDirectory_UserIsNotInDomain => GetString();
        public static string WorkingWithActiveDirectory_UnknownFormat => GetString();
        public static string WorkingWithActiveDirectory_FindByIdentityError => GetString();
        public static string WorkingWithActiveDirectory_ReadUseAuthServerPropertyError => GetString();
        public static string WorkingWithActiveDirectory_ReadUserGroupsError => GetString();
        public static string WorkingWithActiveDirectory_GetEnterpriseServerAddressFromRootError => GetString();
        public static string WorkingWithActiveDirectory_NoEnterpriseServerPropertyFound => GetString();
        public static string WorkingWithActiveDirectory_NoEnterpriseServerPropertyFoundOnRoot => GetString();
        public static string WorkingWithActiveDirectory_UseEnterpriseServerIsFalse => GetString();
        /// <summary>
        /// Generic words such as Start and End give one-word keys, "Start" and "End". Every caller
        /// reading them shares the same resource entry, so changing that entry changes the text
        /// everywhere these properties are used.
        /// </summary>
        public static string Start => GetString();
        public static string End => GetString();
        public static string TimeCheckpoint => GetString();
        public static string ReasonAbsence => GetString();
        public static string Note => GetString();
        public static string ReasonAbsence_Respectful => GetString();
        public static string ReasonAbsence_Disrespectful => GetString();
        public static string NoInfo => GetString();
        /// <summary>
        /// Adding a text means appending a line of this same shape. No list, switch or registration
        /// elsewhere in this class needs updating, because GetString derives the key from the new
        /// member's name.
        /// </summary>
        public static string Processed => GetString();
        
        /// <summary>
        /// Resolves a key in three steps. First, the compiler supplies name through
        /// CallerMemberName, so a call from the Yes getter passes "Yes". Second, the ?. operator
        /// yields null without calling anything when no service is stored; otherwise the service's
        /// result is used. Third, ?? substitutes the key itself, so Yes reads "Yes" before
        /// Initialize. The ! only silences the nullable warning; every shown call omits the
        /// argument, so name is always filled in.
        /// </summary>
        private static string GetString([CallerMemberName] string? name = null) => _languageService?.GetString(name) ?? name!;
    }
}
