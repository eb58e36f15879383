/*
 * Exposes the application's miscellaneous settings to a settings view: flags, measurement units,
 * output folders and the image file format. Catel maps each [ViewModelToModel] property onto the
 * member of the same name on the private AppOptions model, which is the IAppOptions passed in.
 * MeasurementUnits and Paths are mapped one way only, from model to view model. Four commands each
 * start an async method that asks Catel's ISelectDirectoryService for a folder. When the user
 * confirms, the chosen folder is written into the PathsSettings object held in Paths. The
 * Possible* lists supply the fixed choices for the unit and format selectors.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Catel.Data;
using Catel.IoC;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

// ReSharper disable once RedundantUsingDirective
using JetBrains.Annotations;

namespace TelreRex.Client.ViewModels;

/// <summary>
///     Другие настройки приложения
/// </summary>
public class OthersSettingsViewModel : ViewModelBase
{
    /// <summary>
    ///     Конструктор
    /// </summary>
    public OthersSettingsViewModel(IAppOptions appOptions)
    {
        // AppOptions must be set first, because it is the model the mapped properties read from
        // and the FileFormat assignment at the end of the constructor reads it directly.
        this.AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));

        // Command actions are synchronous, so each one starts its dialog task without awaiting it.
        // The task and an error text are handed to TaskWatcher.Watch.
        this.OpenFolderDialogSnapshotCommand = new Command(() =>
        {
            TaskWatcher.Watch(this.OpenFolderDialogSnapshotAsync(), "Show dialog failed!");
        });

        this.OpenFolderDialogMKVCommand = new Command(() =>
        {
            TaskWatcher.Watch(this.OpenFolderDialogMKVAsync(), "Show dialog failed!");
        });

        this.OpenFolderDialogReportCommand = new Command(() =>
        {
            TaskWatcher.Watch(this.OpenFolderDialogReportAsync(), "Show dialog failed!");
        });

        this.OpenFolderDialogMapCommand = new Command(() =>
        {
            TaskWatcher.Watch(this.OpenFolderDialogMapAsync(), "Show dialog failed!");
        });

        // Seeds the view-model FileFormat with the format currently stored in the options.
        this.FileFormat = this.AppOptions.FileFormat;
    }

    /// <summary>
    /// Follows the same flow as the other three dialog methods but goes through
    /// SelectDirectoryAsync. It starts in the current export folder, allows creating a new folder,
    /// and stores the path only when the dialog result is true.
    /// </summary>
    private async Task OpenFolderDialogMKVAsync()
    {
        var context = new DetermineDirectoryContext
        {
            InitialDirectory = this.Paths.ExportMKVPath,
            ShowNewFolderButton = true
        };

        var result = await this.SelectDirectoryAsync(context).ConfigureAwait(false);
        if (result.Result)
        {
            // Paths has no setter here, so the change is made on the PathsSettings object itself
            // rather than by replacing the Paths property.
            this.Paths.ExportMKVPath = result.DirectoryName;
        }
    }

    private async Task OpenFolderDialogSnapshotAsync()
    {
        // The directory service is resolved from Catel's dependency resolver on each call instead
        // of being injected through the constructor.
        var selectDirectoryService = this.GetDependencyResolver().Resolve<ISelectDirectoryService>();
        var context = new DetermineDirectoryContext
        {
            InitialDirectory = this.Paths.SnapshotPath,
            ShowNewFolderButton = true
        };

        var result = await selectDirectoryService.DetermineDirectoryAsync(context).ConfigureAwait(false);
        // Result is false when the dialog is cancelled, so SnapshotPath then keeps its old value;
        // the report and map methods below behave the same way.
        if (result.Result)
        {
            this.Paths.SnapshotPath = result.DirectoryName;
        }
    }

    private async Task OpenFolderDialogReportAsync()
    {
        var selectDirectoryService = this.GetDependencyResolver().Resolve<ISelectDirectoryService>();
        var context = new DetermineDirectoryContext
        {
            InitialDirectory = this.Paths.ReportPath,
            ShowNewFolderButton = true
        };

        var result = await selectDirectoryService.DetermineDirectoryAsync(context).ConfigureAwait(false);
        if (result.Result)
        {
            this.Paths.ReportPath = result.DirectoryName;
        }
    }

    private async Task OpenFolderDialogMapAsync()
    {
        var selectDirectoryService = this.GetDependencyResolver().Resolve<ISelectDirectoryService>();
        var context = new DetermineDirectoryContext
        {
            InitialDirectory = this.Paths.MapPath,
            ShowNewFolderButton = true
        };

        var result = await selectDirectoryService.DetermineDirectoryAsync(context).ConfigureAwait(false);
        if (result.Result)
        {
            this.Paths.MapPath = result.DirectoryName;
        }
    }

    /// <summary>
    /// Resolves the directory service and returns its result unchanged; only the MKV dialog uses
    /// this helper.
    /// </summary>
    private async Task<DetermineDirectoryResult> SelectDirectoryAsync(DetermineDirectoryContext context)
    {
        var selectDirectoryService = this.GetDependencyResolver().Resolve<ISelectDirectoryService>();

        return await selectDirectoryService.DetermineDirectoryAsync(context).ConfigureAwait(false);
    }

    /// <summary>
    ///     Системные единицы измерения
    /// </summary>
    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public MeasurementUnitsSettings MeasurementUnits
    {
        // There is no setter, because the value arrives from AppOptions.MeasurementUnits through
        // the one-way mapping.
        get => GetValue<MeasurementUnitsSettings>(MeasurementUnitsProperty);
    }
   

    /// <summary>
    ///     Поверх всех окон
    /// </summary>
    [ViewModelToModel]
    public bool IsTopmost
    {
        // Two-way mapped, so setting IsTopmost also sets the same-named property on AppOptions;
        // the other settable flags below work the same way.
        get => GetValue<bool>(IsTopmostProperty);
        set => SetValue(IsTopmostProperty, value);
    }

    /// <summary>
    ///     Пути к файлам
    /// </summary>
    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public PathsSettings Paths
    {
        // Returns the PathsSettings read from AppOptions.Paths; the folder dialog methods change
        // this object's path properties.
        get => GetValue<PathsSettings>(PathProperty);
    }

    /// <summary>
    ///     Добавлять тайтлы на снимок экрана?
    /// </summary>
    [ViewModelToModel]
    public bool DrawTitlesOnSnapshot
    {
        get => GetValue<bool>(DrawTitlesOnSnapshotProperty);
        set => SetValue(DrawTitlesOnSnapshotProperty, value);
    }

    /// <summary>
    ///     Разрешить продвинутые настройки виджета
    /// </summary>
    [ViewModelToModel]
    public bool AdvancedWidgetSettings
    {
        get => GetValue<bool>(AdvancedWidgetSettingsProperty);
        set => SetValue(AdvancedWidgetSettingsProperty, value);
    }

    /// <summary>
    ///     Включить тестовые события
    /// </summary>
    [ViewModelToModel]
    public bool IncludeTestEvents
    {
        get => GetValue<bool>(IncludeTestEventsProperty);
        set => SetValue(IncludeTestEventsProperty, value);
    }

    /// <summary>
    ///     Формат файлов для сохранения изображений экрана
    /// </summary>
    [ViewModelToModel]
    public ImageFormat FileFormat
    {
        // Backed by ImageSavingFormatProperty, whose field name differs from the property name;
        // the model mapping matches on the property name FileFormat.
        get => GetValue<ImageFormat>(ImageSavingFormatProperty);
        set => SetValue(ImageSavingFormatProperty, value);
    }

    /// <summary>
    ///     Опции приложения
    /// </summary>
    [Model(SupportIEditableObject = false)]
    private IAppOptions AppOptions
    {
        // SupportIEditableObject = false stops Catel from wrapping the options in a
        // BeginEdit/CancelEdit/EndEdit session, so mapped changes go straight to the model.
        get => GetValue<IAppOptions>(AppOptionsProperty);
        set => SetValue(AppOptionsProperty, value);
    }

    /// <summary>
    ///     Команда, открывающая диалог открытия пути сохранения снимков
    /// </summary>
    public Command OpenFolderDialogSnapshotCommand { get; }

    /// <summary>
    ///     Команда, открывающая диалог открытия пути сохранения MKV
    /// </summary>
    public Command OpenFolderDialogMKVCommand { get; }

    /// <summary>
    ///     Команда, открывающая диалог открытия пути сохранения карты
    /// </summary>
    public Command OpenFolderDialogMapCommand { get; }

    /// <summary>
    ///     Команда, открывающая диалог открытия пути сохранения отчета
    /// </summary>
    public Command OpenFolderDialogReportCommand { get; }

    /// <summary>
    /// Fixed choices for the speed unit selector: kilometres per hour and miles per hour.
    /// </summary>
    public IReadOnlyList<SpeedMeasurement> PossibleSpeedUnits { get; } = new[]
    {
        new SpeedMeasurement(SpeedUnit.KilometersPerHour),
        new SpeedMeasurement(SpeedUnit.MilesPerHour),
    };

    /// <summary>
    /// Only Celsius is offered as a temperature unit.
    /// </summary>
    public IReadOnlyList<TemperatureMeasurement> PossibleTemperatureUnits { get; } = new[]
    {
        new TemperatureMeasurement(TemperatureUnit.Celsius),
    };

    /// <summary>
    /// Choices offered for FileFormat: PNG and JPEG.
    /// </summary>
    public IReadOnlyList<ImageFormat> PossibleImageFormats { get; } = new[]
    {
        new ImageFormat(ImageFileFormat.Png),
        new ImageFormat(ImageFileFormat.Jpeg)
    };

    /// <summary>
    ///     Идентификатор свойства <see cref="MeasurementUnits" />
    /// </summary>
    public static readonly PropertyData MeasurementUnitsProperty =
        RegisterProperty<OthersSettingsViewModel, MeasurementUnitsSettings>(x => x.MeasurementUnits);

    /// <summary>
    ///     Идентификатор свойства <see cref="Paths" />
    /// </summary>
    public static readonly PropertyData PathProperty = RegisterProperty<OthersSettingsViewModel, PathsSettings>(x => x.Paths);

    /// <summary>
    ///     Идентификатор свойства <see cref="IsTopmost" />
    /// </summary>
    public static readonly PropertyData IsTopmostProperty = RegisterProperty<OthersSettingsViewModel, bool>(x => x.IsTopmost);
    /// <summary>
    /// Registers the private model property; the [Model] attribute on AppOptions makes its value
    /// the source for the mapped properties above.
    /// </summary>
    public static readonly PropertyData AppOptionsProperty = RegisterProperty<OthersSettingsViewModel, IAppOptions>(x => x.AppOptions);
    public static readonly PropertyData DrawTitlesOnSnapshotProperty = RegisterProperty<OthersSettingsViewModel, bool>(x => x.DrawTitlesOnSnapshot);
    public static readonly PropertyData AdvancedWidgetSettingsProperty = RegisterProperty<OthersSettingsViewModel, bool>(x => x.AdvancedWidgetSettings);
    public static readonly PropertyData IncludeTestEventsProperty = RegisterProperty<OthersSettingsViewModel, bool>(x => x.IncludeTestEvents);

    public static readonly PropertyData ImageSavingFormatProperty = RegisterProperty<OthersSettingsViewModel, ImageFormat>(x => x.FileFormat);
}
