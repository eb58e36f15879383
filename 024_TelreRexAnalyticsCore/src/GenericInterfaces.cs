/*
 * Declares the contracts the analytics core relies on for storage, images, licensing, hardware
 * checks, face recognition jobs and frame input, without any implementation. The repositories
 * split search from retrieval: Find methods return only IDs, while Get methods return stored
 * records for a request object. The JetBrains nullability attributes only guide code analysis and
 * check nothing at run time.
 */
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
    #region Database repositories

    /// <summary>
    /// For auto alarm events, FindEventsAsync yields the IDs of matching events and GetEventsAsync
    /// the stored events themselves.
    /// </summary>
    public interface IAutoAlarmEventsRepository
    {
        [NotNull]
        [ItemNotNull]
        Task<IReadOnlyList<Guid>> FindEventsAsync(FindAutoAlarmEventsRequest findEventsRequest, CancellationToken cancellationToken);

        [NotNull]
        [ItemNotNull]
        Task<IReadOnlyList<StoredAutoAlarmEvent>> GetEventsAsync(GetAlarmEventsRequest getCodesRequest,
            CancellationToken cancellationToken);
    }

    /// <summary>
    /// Class counting keeps alarm events apart from notify events, each with its own request and
    /// result type.
    /// </summary>
    public interface IClassCountingRepository
    {
        [NotNull]
        [ItemNotNull]
        Task<IReadOnlyList<Guid>> FindAlarmEventsAsync(FindClassCountingAlarmEventsRequest findEventsRequest, CancellationToken cancellationToken);

        [NotNull]
        [ItemNotNull]
        Task<IReadOnlyList<StoredClassCountingNotifyEvent>> GetNotifyEventsAsync(
            GetClassCountingNotifyEventsRequest getClassCountingNotifyRequest, CancellationToken cancellationToken);
        
        [NotNull]
        [ItemNotNull]
        Task<IReadOnlyList<AlarmStoredEvent>> GetAlarmEventsAsync(
            GetClassCountingAlarmEventsRequest getClassCountingAlarmRequest, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Reads one entity by a code string; the implementer chooses TEntity.
    /// </summary>
    public interface ICodeRecognizedRepository<TEntity>
    {
        [NotNull]
        Task<TEntity> ReadAsync(string value, CancellationToken cancellationToken);
    }

    public interface IGestureConditionEventsRepository
    {
        [NotNull]
        [ItemNotNull]
        Task<IReadOnlyList<Guid>> FindEventsAsync(FindGestureConditionEventsRequest findEventsRequest, CancellationToken cancellationToken);

        [NotNull]
        [ItemNotNull]
        Task<IReadOnlyList<StoredGestureConditionEvent>> GetEventsAsync(GetAlarmEventsRequest getEventsRequest, CancellationToken cancellationToken);
    }
    
    #endregion

    /// <summary>
    /// Data for editing one person: ID, personal information, group membership and a comment.
    /// </summary>
    public interface IFaceEditRequest
    {
        Guid PersonID { get; }
        PersonInformation PersonInformation { get; }
        IReadOnlyList<PersonGroup> Groups { get; }
        string Comment { get; }
    }

    /// <summary>
    /// License counters are read by name as nullable ints, and each estimator or detector property
    /// exposes its own counter state.
    /// </summary>
    public interface IFaceLicenseStatus
    {
        int? GetLicenseCurrentValue(string name);
        int? GetLicenseMaxValue(string name);

        bool HasVerificationModule();

        /// <returns>Null - Infinitely</returns>
        int? MaximumMatchers
        {
            get;
        }

        /// <returns>Null - Infinitely</returns>
        int? MaximumIndexSize
        {
            get;
        }

        /// <summary>
        /// IsLicenseExpired is the only member here with a setter.
        /// </summary>
        bool IsLicenseExpired
        {
            get;
            set;
        }

        bool HasExtraMatchers
        {
            get;
        }

        public ILicenseCounterState AgeEstimator
        {
            get;
        }

        public ILicenseCounterState GenderEstimator
        {
            get;
        }

        public ILicenseCounterState EmotionsEstimator
        {
            get;
        }

        public ILicenseCounterState ProcessorDetector
        {
            get;
        }

    }

    /// <summary>
    /// Every member takes a uint id. Status is read and removed by that id synchronously, while the
    /// other steps are awaited.
    /// </summary>
    public interface IFaceRecognitionCertificationService
    {
        public Task SetConfigDirAsync(uint id, string configDirPath);
        public Task StartMassConvertImageToIdentifyTemplateAsync(uint id, string sourceDirPath, string targetDirPath, string logFilePath);
        public Task ClearTemplatesAsync(uint id);

        public Task UploadTemplatesAsync(uint id, string targetDirPath, int type);

        public Task InitVideoSourceAsync(uint id, string videoSourcePath, int mode);

        public Task StartIdentificationAsync(uint id, string logFilePath, string imagesDirPath, int listLength);

        string GetStatus(uint id);

        void RemoveStatus(uint id);

        public Task StartDetectionAsync(uint id, string logFilePath, string imagesDirPath);
    }

    /// <summary>
    /// Progress goes through an optional IProgress that may be null, and the final progress result
    /// is returned.
    /// </summary>
    public interface IFaceRecognitionMigration
    {
        [NotNull]
        Task<FaceMigrationProgressResult> MigrateFaceTemplatesAsync(IProgress<FaceMigrationProgressResult>? progress,
            CancellationToken cancellationToken);

        Task AddMigrationReport(string migrationId, string migrationDetail, FaceMigrationProgressResult report, MigrationStatus status, CancellationToken cancellationToken);
    }

    public interface IFrameEvent
    {
        System.Drawing.RectangleF Region { get; set; }
    }

    /// <summary>
    /// QueryFrame may return null, so callers must handle a missing frame.
    /// </summary>
    public interface IFrameSource
    {
        [CanBeNull]
        VideoFrame QueryFrame();
    }

    /// <summary>
    /// Maps a numeric internal ID to a Guid.
    /// </summary>
    public interface IGuidGenerator
    {
        Guid Convert(ulong internalId);
    }

    public interface IHardwareCapabilityService
    {
        public bool IsArm { get; }
        
        public bool Avx2IsSupported { get; }

        bool IsDecoderSupported(Configuration.ProcessorSource source);
    }

    /// <summary>
    /// Images can be fetched by string or Guid ID, and a single fetch may yield null; SaveImage and
    /// RemoveImage report their outcome as a bool.
    /// </summary>
    public interface IImagesRepository
    {
        [NotNull]
        [ItemNotNull]
        Task<ImageData?> GetImageAsync(string imageId, CancellationToken cancellationToken);

        [NotNull]
        [ItemNotNull]
        Task<ImageData?> GetImageAsync(Guid imageId, CancellationToken cancellationToken);

        [NotNull]
        [ItemNotNull]
        Task<IReadOnlyDictionary<Guid, ImageData>> GetImagesAsync(IReadOnlyList<Guid> imageIds,
            CancellationToken cancellationToken);
            
        [NotNull]
        Task<bool> SaveImage(AnalyticsImageData image,
            CancellationToken cancellationToken);
            
        [NotNull]
        Task<bool> RemoveImage(IReadOnlyList<Guid> imagesIds,
            CancellationToken cancellationToken);
    }

    /// <summary>
    /// Unlike the repository, the service declares a non-nullable ImageData and saves
    /// synchronously, returning no result.
    /// </summary>
    public interface IImagesService
    {
        Task<ImageData> GetImageAsync(string imageId, CancellationToken cancellationToken);

        Task<IReadOnlyDictionary<Guid, ImageData>> GetImagesAsync(IReadOnlyList<Guid> imageIds,
            CancellationToken cancellationToken);

        void SaveImage(AnalyticsImageData imageData);
    }

    public interface ILicenseCounterState
    {
        int Maximum { get; }
        int Current { get; }
        int Available { get; }
        bool HasAvailable { get; }
    }

    /// <summary>
    /// Takes channels keyed by int ID, together with the server's license information, and returns
    /// a channel dictionary of the same shape.
    /// </summary>
    public interface ILicenseLimiter
    {
        IReadOnlyDictionary<int, Configuration.Channel> RestrictByLicense(
            IReadOnlyDictionary<int, Configuration.Channel> channels, Configuration.ServerInformation license);
    }

    public interface IMemoryUsage
    {
        void AddRef();
        void AddRef(int count);
        void Release();
    }
}
