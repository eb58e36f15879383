/*
 * Shows a device-activity report as a list of per-channel item view models, lets the user step
 * through the channels with wrap-around left and right commands, and exports the selected channel
 * as an image or a CSV file. The channel list is built from Model.ChannelsReports with one
 * callback that creates each item view model through the factory and another that destroys it.
 * ChannelReportsList is a read-only wrapper over that collection. Export availability follows the
 * security tag's CanExecuteChanged event, which is subscribed in the constructor and unsubscribed
 * in CloseAsync, where the collection is also cleared and disposed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using System.Collections.ObjectModel;
using System.Linq;
using TelreRex.Client;
using TelreRex.Client.Models.Security;
using TelreRex.Reports.PeopleCounter.ViewModels;
using TelreRex.Reports.DeviceActivity.Views;
using TelreRex.UICommon;

namespace TelreRex.Reports.DeviceActivity.ViewModels
{
    internal class DeviceActivityReportResponseViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Holds the item view models built from the model's channel reports; this view model
        /// clears and disposes it in CloseAsync.
        /// </summary>
        private readonly ObservableViewModelCollection<
            DeviceActivityChannelReportItemViewModel,
            DeviceActivityChannelReportModel
        > _channelReportsViewModels;

        private readonly IAppOptions _appOptions;

        private readonly ExportReportService _reportService;
        #endregion

        #region Properties

        /// <summary>
        /// Read-only wrapper over _channelReportsViewModels; navigation and InitializeAsync index
        /// into it.
        /// </summary>
        public ReadOnlyObservableCollection<DeviceActivityChannelReportItemViewModel> ChannelReportsList { get; }

        /// <summary>
        /// The channel that Export uses for its file name and data, and the starting point for left
        /// and right navigation; it stays null while the list is empty.
        /// </summary>
        public DeviceActivityChannelReportItemViewModel SelectedChannelReport
        {
            get { return GetValue<DeviceActivityChannelReportItemViewModel>(SelectedChannelReportProperty); }
            set { SetValue(SelectedChannelReportProperty, value); }
        }

        public static readonly PropertyData SelectedChannelReportProperty =
            RegisterProperty<DeviceActivityReportResponseViewModel, DeviceActivityChannelReportItemViewModel>(x => x.SelectedChannelReport);

        /// <summary>
        /// Copy of ExportCommand.CanExecute kept as a property so the view can bind to it;
        /// ExportCommandTagOnCanExecuteChanged refreshes it.
        /// </summary>
        public bool IsEnabledExport
        {
            get { return GetValue<bool>(IsEnabledExportProperty); }
            private set { SetValue(IsEnabledExportProperty, value); }
        }

        public static readonly PropertyData IsEnabledExportProperty =
            RegisterProperty<DeviceActivityReportResponseViewModel, bool>(x => x.IsEnabledExport);

        /// <summary>
        /// Filled once in the constructor with the image and CSV formats; the init accessor stops
        /// later replacement.
        /// </summary>
        public ObservableCollection<FormatsExport> FormatsExport
        {
            get { return GetValue<ObservableCollection<FormatsExport>>(FormatsExportProperty); }
            private init { SetValue(FormatsExportProperty, value); }
        }

        public static readonly PropertyData FormatsExportProperty =
            RegisterProperty<DeviceActivityReportResponseViewModel, ObservableCollection<FormatsExport>>(x => x.FormatsExport);

        public FormatsExport SelectedFormatExport
        {
            get { return GetValue<FormatsExport>(SelectedFormatExportProperty); }
            set { SetValue(SelectedFormatExportProperty, value); }
        }

        public static readonly PropertyData SelectedFormatExportProperty =
            RegisterProperty<DeviceActivityReportResponseViewModel, FormatsExport>(x => x.SelectedFormatExport);

        #endregion

        #region Model

        [Model(SupportIEditableObject = false)]
        private DeviceActivityReportModel Model
        {
            get { return GetValue<DeviceActivityReportModel>(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public static readonly PropertyData ModelProperty =
            RegisterProperty<DeviceActivityReportResponseViewModel, DeviceActivityReportModel>(x => x.Model);

        #endregion

        #region Commands

        public Command NavigateToLeftCommand { get; }

        public Command NavigateToRightCommand { get; }

        public NamingCommand ExportCommand { get; }

        #endregion

        #region Constructors

        public DeviceActivityReportResponseViewModel(
            DeviceActivityReportModel model,
            IViewModelFactory viewModelFactory,
            IAppOptions appOptions,
            ExportReportService reportService)
        {
            // Model must be assigned before the channel collection is built, because that
            // collection reads Model.ChannelsReports.
            Model = model ?? throw new ArgumentNullException(nameof(model));
            _appOptions = appOptions;
            _reportService = reportService;

            _channelReportsViewModels = new ObservableViewModelCollection<DeviceActivityChannelReportItemViewModel, DeviceActivityChannelReportModel>(
                Model.ChannelsReports,
                reportModel => viewModelFactory.CreateViewModel<DeviceActivityChannelReportItemViewModel>(reportModel),
                viewModel => CatelViewModelHelper.Destroy(viewModel));
            FormatsExport = new ObservableCollection<FormatsExport>(
                new List<FormatsExport>
                {
                    new FormatExportImage(),
                    new FormatExportCsv()
                });
            // The image format is first in the list, so it is the default.
            SelectedFormatExport = FormatsExport.First();

            #region Commands init

            NavigateToLeftCommand = new Command(LeftReport);
            NavigateToRightCommand = new Command(RightReport);
            ExportCommand = new NamingCommand(
                Export,
                tag: SecurityCommandsTags.ExportReportCommandTag);

            // Reads the starting state before subscribing; the handler keeps it in sync
            // afterwards.
            IsEnabledExport = ExportCommand.CanExecute();
            // The tag is reached through its type, so this handler keeps the view model referenced
            // until CloseAsync removes it.
            SecurityCommandsTags.ExportReportCommandTag.CanExecuteChanged += ExportCommandTagOnCanExecuteChanged;

            #endregion

            #region Nested views models

            ChannelReportsList = new ReadOnlyObservableCollection<DeviceActivityChannelReportItemViewModel>(_channelReportsViewModels);

            #endregion
        }

        #endregion

        #region Commands

        /// <summary>
        /// Raises the command's own CanExecuteChanged so bound controls query it again, then copies
        /// the new result into IsEnabledExport.
        /// </summary>
        private void ExportCommandTagOnCanExecuteChanged(object o, EventArgs eventArgs)
        {
            ExportCommand.RaiseCanExecuteChanged();
            IsEnabledExport = ExportCommand.CanExecute();
        }

        /// <summary>
        /// Builds an exporter and matching file properties for the selected format, then hands both
        /// to the report service.
        /// </summary>
        private void Export()
        {
            try
            {
                IEventsExport? export = null;
                IReportProperties? properties = null;
                // The suggested file name is the localized report title followed by the selected
                // channel's name.
                var saveFileName = $"{TelreRex.Client.Localization.Global.Language.DeviceActivityReport} {SelectedChannelReport.VideoChannel.Name}";
                // Compares exact types, so a format of any other type leaves export null and the
                // method returns before saving.
                if (SelectedFormatExport.GetType() == typeof(FormatExportImage))
                {
                    // Renders an offscreen 1920x1080 view with white text on a transparent
                    // background, bound to a new view model of the selected channel's model.
                    var view = new DeviceActivityChannelReportView
                    {
                        DataContext = new DeviceActivityChannelReportViewModel(SelectedChannelReport.Model),
                        Width = 1920,
                        Height = 1080,
                        Background = null,
                        Foreground = System.Windows.Media.Brushes.White,
                        FontSize = 18
                    };

                    export = new PeopleCounterPngExport(view);
                    properties = new ImageReportProperties(saveFileName, _appOptions.FileFormat.Name);
                }

                if (SelectedFormatExport.GetType() == typeof(FormatExportCsv))
                {
                    export = new DeviceActivityCsvExport(
                        SelectedChannelReport.Model,
                        SelectedChannelReport.VideoChannel.Name);

                    properties = new CsvReportProperties(saveFileName);
                }

                // Neither format branch matched, so there is nothing to save.
                if (export is null) return;
                _reportService.SaveReport(properties, export);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        #endregion

        /// <summary>
        /// Selects the first channel once the view model initializes, if the list has any channels.
        /// </summary>
        protected override Task InitializeAsync()
        {
            if (ChannelReportsList.Count > 0)
            {
                SelectedChannelReport = ChannelReportsList[0];
            }

            return base.InitializeAsync();
        }

        /// <summary>
        /// Moves forward with wrap-around. With 3 channels, index 0 goes to 1, 1 goes to 2, and 2
        /// goes back to 0. With no selection, IndexOf gives -1 and the first channel is chosen.
        /// </summary>
        private void RightReport()
        {
            var idx = ChannelReportsList.IndexOf(SelectedChannelReport);
            if (idx < 0 || idx >= ChannelReportsList.Count - 1)
            {
                idx = 0;
            }
            else
            {
                idx += 1;
            }

            SelectedChannelReport = GetReportByIndex(idx);
        }

        /// <summary>
        /// Moves back with wrap-around. With 3 channels, index 2 goes to 1, 1 goes to 0, and 0 goes
        /// to 2. With no selection (-1), it picks index 0. On an empty list, that index makes
        /// GetReportByIndex return null.
        /// </summary>
        private void LeftReport()
        {
            var idx = ChannelReportsList.IndexOf(SelectedChannelReport);
            if (idx < 0)
            {
                idx = 0;
            }
            else if (idx < 1)
            {
                idx = ChannelReportsList.Count - 1;
            }
            else
            {
                idx -= 1;
            }

            SelectedChannelReport = GetReportByIndex(idx);
        }

        /// <summary>
        /// Bounds-checked lookup that returns null instead of throwing, so navigation on an empty
        /// list clears the selection.
        /// </summary>
        private DeviceActivityChannelReportItemViewModel? GetReportByIndex(int idx)
        {
            if (idx < 0) return null;
            if (idx < ChannelReportsList.Count) return ChannelReportsList[idx];
            return null;
        }

        #region Destructors

        /// <summary>
        /// Unsubscribes from the tag before the item view models are cleared and the collection is
        /// disposed, so a late tag event does not reach a closed view model.
        /// </summary>
        protected override Task CloseAsync()
        {
            SecurityCommandsTags.ExportReportCommandTag.CanExecuteChanged -= ExportCommandTagOnCanExecuteChanged;
            _channelReportsViewModels.Clear();
            _channelReportsViewModels.Dispose();
            return base.CloseAsync();
        }

        #endregion
    }
}
