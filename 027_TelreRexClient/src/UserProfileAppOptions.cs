/*
 * Keeps the user's application options in memory with change notification and persists them in the
 * user settings storage under the section AppOptions. AppOptionsSection is the data-contract shape
 * that gets stored. UserProfileAppOptions loads a section when constructed, copies it into itself
 * with AppOptionsEx.CopyTo and fills in missing paths, units and file format. It copies itself
 * back into a new section whenever the storage raises BeforeSave, and once more on Dispose, which
 * also detaches that handler.
 */
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using System.Runtime.Serialization;

namespace TelreRex.Client
{
    /// <summary>
    /// This is the stored form of the options. EmitDefaultValue=false leaves out members that hold
    /// their default, such as false or null, so a stored section lists only what differs and
    /// missing members read back as defaults.
    /// </summary>
    [DataContract(Namespace = "")]
    class AppOptionsSection : IAppOptions
    {
        [DataMember(Name = nameof(UseSafeRender), EmitDefaultValue = false)]
        public bool UseSafeRender { get; set; }

        [DataMember(Name = nameof(ShowFrameSourceStatistic), EmitDefaultValue = false)]
        public bool ShowFrameSourceStatistic { get; set; }

        [DataMember(Name = nameof(ShowFps), EmitDefaultValue = false)]
        public bool ShowFps { get; set; }

        [DataMember(Name = nameof(ShowResolution), EmitDefaultValue = false)]
        public bool ShowResolution { get; set; }

        [DataMember(Name = nameof(ShowDelayPlot), EmitDefaultValue = false)]
        public bool ShowDelayPlot { get; set; }

        [DataMember(Name = nameof(ShowFrameStatistic), EmitDefaultValue = false)]
        public bool ShowFrameStatistic { get; set; }

        [DataMember(Name = nameof(UseUniqueCellDecoders), EmitDefaultValue = false)]
        public bool UseUniqueCellDecoders { get; set; }

        [DataMember(Name = nameof(Paths), EmitDefaultValue = false)]
        public PathsSettings Paths { get; set; }

        [DataMember(Name = nameof(MeasurementUnits), EmitDefaultValue = false)]
        [EnterpriseAttribute]
        public MeasurementUnitsSettings MeasurementUnits { get; set; }

        [DataMember(Name = nameof(FileFormat), EmitDefaultValue = false)]
        public ImageFormat FileFormat { get; set; }

        [DataMember(Name = nameof(BetaFeaturesEnabled), EmitDefaultValue = false)]
        public bool BetaFeaturesEnabled { get; set; }
        
        [DataMember(Name = nameof(IsTopmost), EmitDefaultValue = false)]
        public bool IsTopmost { get; set; }

        [DataMember(Name = nameof(DrawTitlesOnSnapshot), EmitDefaultValue = false)]
        public bool DrawTitlesOnSnapshot { get; set; }

        [DataMember(Name = nameof(AdvancedWidgetSettings), EmitDefaultValue = false)]
        public bool AdvancedWidgetSettings { get; set; }

        /// <summary>
        /// Never serialized, so this option is not kept from one load to the next.
        /// </summary>
        [IgnoreDataMember]
        public bool IncludeTestEvents { get; set; }

        /// <summary>
        /// A section made with new starts at the current time here, and with LastVersion at 0.0.0.
        /// </summary>
        [DataMember(Name = nameof(NextGuaranteeConfirmationDateShow), EmitDefaultValue = false)]
        public DateTime NextGuaranteeConfirmationDateShow { get; set; } = DateTime.Now;

        [DataMember(Name = nameof(LastVersion), EmitDefaultValue = false)]
        public string LastVersion { get; set; } = "0.0.0";
    }

    /// <summary>
    /// Live options object whose setters all go through NotifyObject.SetProperty; values stay in
    /// these fields until Save copies them into a section.
    /// </summary>
    public class UserProfileAppOptions : NotifyObject, IAppOptions, IDisposable
    {
        private const string SectionName = "AppOptions";

        private ISettingsStorage Storage { get; }

        private bool _useUniqueCellDecoders;
        public bool UseUniqueCellDecoders
        {
            get => _useUniqueCellDecoders;
            set => SetProperty(ref _useUniqueCellDecoders, value);
        }

        private ImageFormat _fileFormat;

        private bool _useSafeRender;
        public bool UseSafeRender
        {
            get => _useSafeRender;
            set => SetProperty(ref _useSafeRender, value);
        }

        private bool _showFps;
        public bool ShowFps
        {
            get => _showFps;
            set => SetProperty(ref _showFps, value);
        }

        private bool _showFrameSourceStatistic;
        public bool ShowFrameSourceStatistic
        {
            get => _showFrameSourceStatistic;
            set => SetProperty(ref _showFrameSourceStatistic, value);
        }

        private bool _showResolution;
        public bool ShowResolution
        {
            get => _showResolution;
            set => SetProperty(ref _showResolution, value);
        }

        private bool _showDelayPlot;
        public bool ShowDelayPlot
        {
            get => _showDelayPlot;
            set => SetProperty(ref _showDelayPlot, value);
        }

        private bool _showFrameStatistic;
        public bool ShowFrameStatistic
        {
            get => _showFrameStatistic;
            set => SetProperty(ref _showFrameStatistic, value);
        }

        private PathsSettings _paths;
        public PathsSettings Paths
        {
            get => _paths;
            set => SetProperty(ref _paths, value);
        }

        private MeasurementUnitsSettings _measurementUnits;
        public MeasurementUnitsSettings MeasurementUnits
        {
            get => _measurementUnits;
            set => SetProperty(ref _measurementUnits, value);
        }

        public ImageFormat FileFormat
        {
            get => _fileFormat;
            set => SetProperty(ref _fileFormat, value);
        }

        private bool _betaFeaturesEnabled;
        
        public bool BetaFeaturesEnabled
        {
            get => _betaFeaturesEnabled;
            set => SetProperty(ref _betaFeaturesEnabled, value);
        }

        private bool _isTopmost;
        
        public bool IsTopmost
        {
            get => _isTopmost;
            set => SetProperty(ref _isTopmost, value);
        }

        private bool _drawTitlesOnSnapshot;
        
        public bool DrawTitlesOnSnapshot
        {
            get => _drawTitlesOnSnapshot;
            set => SetProperty(ref _drawTitlesOnSnapshot, value);
        }

        private bool _advancedWidgetSettings;
        
        public bool AdvancedWidgetSettings
        {
            get => _advancedWidgetSettings;
            set => SetProperty(ref _advancedWidgetSettings, value);
        }

        private DateTime _nextGuaranteeConfirmationDateShow;

        public DateTime NextGuaranteeConfirmationDateShow
        {
            get => _nextGuaranteeConfirmationDateShow;
            set => SetProperty(ref _nextGuaranteeConfirmationDateShow, value);
        }

        private string _lastVersion;

        public string LastVersion
        {
            get => _lastVersion;
            set => SetProperty(ref _lastVersion, value);
        }

        private bool _includeTestEvents;
        public bool IncludeTestEvents
        {
            get => _includeTestEvents;
            set => SetProperty(ref _includeTestEvents, value);
        }

        /// <summary>
        /// Loads the stored section, copies it here and fills in the gaps before subscribing to
        /// BeforeSave, so the first save already writes the filled-in values. A null storage throws
        /// ArgumentNullException.
        /// </summary>
        public UserProfileAppOptions(IUserSettingsStorage storage)
        {
            Storage = storage ?? throw new ArgumentNullException(nameof(storage));

            var options = Deserialize();

            AppOptionsEx.CopyTo(options, this);

            // DefaultPaths builds a new object on each read, so it is read once and shared by the
            // checks below.
            var defaultPaths = DefaultPaths;

            // A missing Paths takes the defaults whole, while an existing one gets defaults only
            // for its null folders. A stored section with just SnapshotPath keeps it and receives
            // the default report, export and map folders.
            Paths ??= defaultPaths;
            Paths.ReportPath ??= defaultPaths.ReportPath;
            Paths.ExportMKVPath ??= defaultPaths.ExportMKVPath;
            Paths.SnapshotPath ??= defaultPaths.SnapshotPath;
            Paths.MapPath ??= defaultPaths.MapPath;

            // Units and both of their measurements are created when absent, so none of them is
            // null after construction.
            MeasurementUnits ??= new();
            MeasurementUnits.Speed ??= new SpeedMeasurement();
            MeasurementUnits.Temperature ??= new TemperatureMeasurement();

            FileFormat ??= new ImageFormat();

            Storage.BeforeSave += Settings_BeforeSave;
        }

        private IAppOptions Deserialize()
        {
            // The result is handled as IAppOptions, so CopyTo can treat the stored section and
            // this object alike.
            var optionsToConvert = Storage.Deserialize(SectionName, () => new AppOptionsSection());

            return optionsToConvert;
        }

        private void Settings_BeforeSave(object sender, EventArgs args)
        {
            Save();
        }

        /// <summary>
        /// A new section is built on each save rather than reusing the loaded one, so what is
        /// written comes from the current property values.
        /// </summary>
        private void Save()
        {
            AppOptionsSection appOptions = new AppOptionsSection();

            AppOptionsEx.CopyTo(this, appOptions);

            Storage.Serialize(appOptions, SectionName);
        }

        /// <summary>
        /// Folders under the user profile whose names come from Global.Language, so the defaults
        /// follow the language in effect when this is read.
        /// </summary>
        private static PathsSettings DefaultPaths
        {
            get
            {
                var userPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                var snapPath = Path.Combine(userPath, Global.Language.DominationSnapshot);
                var archiveExportPath = Path.Combine(userPath, Global.Language.DominationArchiveExport);
                var reportPath = Path.Combine(userPath, Global.Language.DominationReport);
                var mapPath = Path.Combine(userPath, Global.Language.DominationMap);
                var paths = new PathsSettings()
                {
                    ExportMKVPath = archiveExportPath,
                    SnapshotPath = snapPath,
                    ReportPath = reportPath,
                    MapPath = mapPath
                };

                return paths;
            }
        }

        /// <summary>
        /// Detaches from BeforeSave first so the storage no longer calls back, then saves once more
        /// so changes made since the last save are written.
        /// </summary>
        public void Dispose()
        {
            Storage.BeforeSave -= Settings_BeforeSave;

            Save();
        }
    }
}
