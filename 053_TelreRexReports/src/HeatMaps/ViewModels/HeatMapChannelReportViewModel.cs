/*
 * Presents one channel's heat-map report. It wraps a report model and presentation parameters,
 * builds a heat-map control view model and a one-frame archive player that supplies the background
 * picture, and offers two PNG export commands. The constructor checks its dependencies, hooks the
 * export commands to a shared static security tag and subscribes to the model's property changes.
 * InitializeAsync fills the slider values, builds the heat map and moves the player to the first
 * interval. From then on, slider changes are written back to PresentationParams, and new
 * ResultData from the model is pushed into the heat-map control. CloseAsync removes the
 * subscriptions and destroys the child view models.
 */
using Catel;
using Catel.Collections;
using Catel.Data;
using Catel.MVVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using TelreRex.Client;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using TelreRex.Client.ViewModels;
using TelreRex.Play.Decoding.HeatMap;
using TelreRex.Reports.HeatMaps.Controls;
using TelreRex.Reports.HeatMaps.HeatMapControl;
using TelreRex.Reports.HeatMaps.Resources;
using TelreRex.Reports.HeatMaps.Views;
using TelreRex.Reports.PeopleCounter.ViewModels;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;

namespace TelreRex.Reports.HeatMaps.ViewModels
{
	internal class HeatMapChannelReportViewModel : ViewModelBase
	{
		public ObservableCollection<NamingCommand> ExportReportCommands { get; } =
			new ObservableCollection<NamingCommand>();

		public static readonly PropertyData ModelProperty =
			RegisterProperty<HeatMapChannelReportViewModel, HeatMapChannelReportModel>(x => x.Model);

		public static readonly PropertyData PresentationParamsProperty =
			RegisterProperty<HeatMapChannelReportViewModel, HeatMapPresentationParams>(x => x.PresentationParams);

		public static readonly PropertyData HeatMapViewModelProperty =
			RegisterProperty<HeatMapChannelReportViewModel, HeatMapControlViewModel>(x => x.HeatMapViewModel);

		public static readonly PropertyData SelectedColorSchemeProperty =
			RegisterProperty<HeatMapChannelReportViewModel, ColorScheme>(x => x.SelectedColorScheme);

		public static readonly PropertyData IntensityFactorProperty =
			RegisterProperty<HeatMapChannelReportViewModel, float>(x => x.IntensityFactor);

		public static readonly PropertyData VideoCellViewModelProperty =
			RegisterProperty<HeatMapChannelReportViewModel, SingleArchivePlayerViewModel>(x => x.VideoCellViewModel);

		public static readonly PropertyData ChannelProperty =
			RegisterProperty<HeatMapChannelReportViewModel, IServerChannel>(x => x.Channel);

		public static readonly PropertyData IsLegendVisibleProperty =
			RegisterProperty<HeatMapChannelReportViewModel, bool>(x => x.IsLegendVisible);

		/// <summary>
		/// The 0.5 default is overwritten in InitializeAsync. This property holds the slider value,
		/// which is the inverse of the stored PresentationParams.HeatMapOpacity.
		/// </summary>
		public static readonly PropertyData HeatMapOpacityProperty =
			RegisterProperty<HeatMapChannelReportViewModel, double>(x => x.HeatMapOpacity, 0.5f);

		public static readonly PropertyData RangeSliderCurrentRangeProperty =
			RegisterProperty<HeatMapChannelReportViewModel, SliderRange>(x => x.RangeSliderCurrentRange);

		public static readonly PropertyData CanShowNoDataMessageProperty =
			RegisterProperty<HeatMapChannelReportViewModel, bool>(x => x.CanShowNoDataMessage);

		public static readonly PropertyData OpacityDisplayTextProperty =
			RegisterProperty<HeatMapChannelReportViewModel, string>(x => x.OpacityDisplayText);

		public static readonly PropertyData SaturationDisplayTextProperty =
			RegisterProperty<HeatMapChannelReportViewModel, string>(x => x.SaturationDisplayText);

		public static readonly PropertyData HasArchiveRecordsProperty =
			RegisterProperty<HeatMapChannelReportViewModel, bool>(x => x.HasArchiveRecords);

		public static readonly PropertyData RecordsIsFlushingProperty =
			RegisterProperty<HeatMapChannelReportViewModel, bool>(x => x.RecordsIsFlushing);

		public static readonly PropertyData IsEnabledExportProperty =
			RegisterProperty<HeatMapChannelReportViewModel, bool>(x => x.IsEnabledExport);

		public string OpacityDisplayText
		{
			get { return GetValue<string>(OpacityDisplayTextProperty); }
			set { SetValue(OpacityDisplayTextProperty, value); }
		}

		public string SaturationDisplayText
		{
			get { return GetValue<string>(SaturationDisplayTextProperty); }
			set { SetValue(SaturationDisplayTextProperty, value); }
		}

		public List<ColorScheme> AvailableColorSchemes { get; }

		public bool CanShowNoDataMessage
		{
			get { return GetValue<bool>(CanShowNoDataMessageProperty); }
			private set { SetValue(CanShowNoDataMessageProperty, value); }
		}

		[Model(SupportIEditableObject = false)]
		public HeatMapChannelReportModel Model
		{
			get { return GetValue<HeatMapChannelReportModel>(ModelProperty); }
			set { SetValue(ModelProperty, value); }
		}

		[Model(SupportIEditableObject = false)]
		public HeatMapPresentationParams PresentationParams
		{
			get { return GetValue<HeatMapPresentationParams>(PresentationParamsProperty); }
			private set { SetValue(PresentationParamsProperty, value); }
		}

		public double HeatMapOpacity
		{
			get { return GetValue<double>(HeatMapOpacityProperty); }
			set { SetValue(HeatMapOpacityProperty, value); }
		}

		/// <summary>
		/// Catel's ViewModelToModel mapping keeps this value in sync with the property of the same
		/// name on PresentationParams.
		/// </summary>
		[ViewModelToModel("PresentationParams")]
		public bool IsLegendVisible
		{
			get { return GetValue<bool>(IsLegendVisibleProperty); }
			set { SetValue(IsLegendVisibleProperty, value); }
		}

		public IServerChannel Channel
		{
			get { return GetValue<IServerChannel>(ChannelProperty); }
			set { SetValue(ChannelProperty, value); }
		}

		[ViewModelToModel("PresentationParams")]
		public ColorScheme SelectedColorScheme
		{
			get { return GetValue<ColorScheme>(SelectedColorSchemeProperty); }
			set { SetValue(SelectedColorSchemeProperty, value); }
		}

        public HeatMapControlViewModel HeatMapViewModel
		{
			get { return GetValue<HeatMapControlViewModel>(HeatMapViewModelProperty); }
			private set { SetValue(HeatMapViewModelProperty, value); }
		}

		public SingleArchivePlayerViewModel VideoCellViewModel
		{
			get { return GetValue<SingleArchivePlayerViewModel>(VideoCellViewModelProperty); }
			private set { SetValue(VideoCellViewModelProperty, value); }
		}

		[ViewModelToModel("PresentationParams")]
		public float IntensityFactor
		{
			get { return GetValue<float>(IntensityFactorProperty); }
			set { SetValue(IntensityFactorProperty, value); }
		}

		/// <summary>
		/// Mapped to Model.Range. Its LowerValue and UpperValue are read as indexes into
		/// Model.AllIntervals when the selected range is exported.
		/// </summary>
		[ViewModelToModel("Model", "Range")]
		public SliderRange RangeSliderCurrentRange
		{
			get { return GetValue<SliderRange>(RangeSliderCurrentRangeProperty); }
			set { SetValue(RangeSliderCurrentRangeProperty, value); }
		}

		public bool HasArchiveRecords
		{
			get { return GetValue<bool>(HasArchiveRecordsProperty); }
			private set { SetValue(HasArchiveRecordsProperty, value); }
		}

		public bool RecordsIsFlushing
		{
			get { return GetValue<bool>(RecordsIsFlushingProperty); }
			private set { SetValue(RecordsIsFlushingProperty, value); }
		}

		public bool IsEnabledExport
		{
			get { return GetValue<bool>(IsEnabledExportProperty); }
			private set { SetValue(IsEnabledExportProperty, value); }
		}

		public ReadOnlyObservableCollection<HeatMapReportIntervalViewModel> AllIntervals { get; }

		private IViewModelFactory ViewModelFactory { get; }

		private ExportReportService ReportService { get; }

		private IAppOptions AppOptions { get; }

        /// <summary>
        /// Checked after the awaited record flush in InitializeAsync, so that initialization stops
        /// once the lifetime's token is cancelled.
        /// </summary>
        private bool IsCancellationRequested => _lifeTime.Token.IsCancellationRequested;

		private readonly Lifetime _lifeTime = new Lifetime();

		/// <summary>
		/// Mirrors Model.AllIntervals, creating and destroying one interval view model per model
		/// entry through the two callbacks passed in the constructor.
		/// </summary>
		private readonly ObservableViewModelCollection<HeatMapReportIntervalViewModel, HeatMapReportInterval>
			_intervals;

		private readonly NamingCommand _selectedIntervalExportCommand;

		private readonly NamingCommand _allIntervalExportCommand;

		public HeatMapChannelReportViewModel(
			HeatMapChannelReportModel heatMapReportModel,
			HeatMapPresentationParams presentationParams,
			IViewModelFactory viewModelFactory,
			IChannelsProvider channelsProvider,
			AllColorSchemes allColorSchemes,
			ExportReportService reportService,
			IAppOptions appOptions)
		{
			if (channelsProvider == null)
			{
				throw new ArgumentNullException(nameof(channelsProvider));
			}

			if (allColorSchemes == null)
			{
				throw new ArgumentNullException(nameof(allColorSchemes));
			}

			AvailableColorSchemes = allColorSchemes.GetAllColorSchemes();

			// No can-execute delegate of its own is passed. IsEnabledExport is taken from this
			// command's CanExecute, both here and whenever the shared tag reports a change.
			_allIntervalExportCommand = new NamingCommand(ExportAllInterval, null,
				SecurityCommandsTags.ExportReportCommandTag)
			{ Name = "Весь промежуток" };

			_selectedIntervalExportCommand = new NamingCommand(ExportSelectedInterval, CanExecuteExportSelectedInterval,
				SecurityCommandsTags.ExportReportCommandTag)
			{ Name = "Выбранный промежуток" };

			// The tag is static, so this subscription keeps the view model reachable until
			// CloseAsync removes it.
			SecurityCommandsTags.ExportReportCommandTag.CanExecuteChanged += ExportCommandTagOnCanExecuteChanged;

			ExportReportCommands.Add(_allIntervalExportCommand);
			ExportReportCommands.Add(_selectedIntervalExportCommand);

			IsEnabledExport = _allIntervalExportCommand.CanExecute();

            Model = heatMapReportModel ?? throw new ArgumentNullException(nameof(heatMapReportModel));
			PresentationParams = presentationParams ?? throw new ArgumentNullException(nameof(presentationParams));
			ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
			ReportService = reportService ?? throw new ArgumentNullException(nameof(reportService));
			AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));

			// Lets OnDataMatrixChanged react when the model publishes new ResultData.
			Model.PropertyChanged += OnDataMatrixChanged;

			_intervals = new ObservableViewModelCollection<HeatMapReportIntervalViewModel, HeatMapReportInterval>(
				heatMapReportModel.AllIntervals,
				CreateIntervalViewModel,
				DeleteIntervalViewModel);

			AllIntervals = new ReadOnlyObservableCollection<HeatMapReportIntervalViewModel>(_intervals);

			// Channel.Name is used in both export titles.
			Channel = channelsProvider.FindAnyChannel(Model.SourceMarker);
		}

		/// <summary>
		/// False until ConstructHeatMapMethod has built the control and given it data. That happens
		/// only in InitializeAsync and only when intervals exist.
		/// </summary>
		private bool CanExecuteExportSelectedInterval()
		{
			return HeatMapViewModel?.HeatMapData != null;
		}

		/// <summary>
		/// Both commands re-raise CanExecuteChanged so bound buttons query them again, and the
		/// export-enabled flag is refreshed to match.
		/// </summary>
		private void ExportCommandTagOnCanExecuteChanged(object o, EventArgs eventArgs)
		{
			ExportReportCommands.ForEach(r => r.RaiseCanExecuteChanged());

            IsEnabledExport = _allIntervalExportCommand.CanExecute();
		}

		private void DeleteIntervalViewModel(HeatMapReportIntervalViewModel viewModel)
		{
			viewModel.Destroy();
		}

		private HeatMapReportIntervalViewModel CreateIntervalViewModel(HeatMapReportInterval model)
		{
			return ViewModelFactory.CreateViewModel<HeatMapReportIntervalViewModel>(model, null);
		}

		private void ExportSelectedInterval()
		{
			// The slider bounds are interval indexes. For example, a range of 2..5 exports from
			// the start of interval 2 to the end of interval 5.
			HeatMapReportInterval selectedStartInterval = Model.AllIntervals[RangeSliderCurrentRange.LowerValue];
			HeatMapReportInterval selectedEndInterval = Model.AllIntervals[RangeSliderCurrentRange.UpperValue];

			var timeRange = new TimeRange(
				Model.InitialReportRequest.StartTimeOfDaty,
				Model.InitialReportRequest.EndTimeOfDaty);

			var daysOfWeek = Model.InitialReportRequest.DaysOfWeek;

			// Exports the data currently shown in the control, whereas ExportAllInterval asks the
			// model for the full data set.
			var heatMapData = HeatMapViewModel.HeatMapData;

			var heatMapTitleViewModel = new HeatMapChannelReportTitleSelectedRangeViewModel(
				Channel.Name,
				timeRange,
				daysOfWeek,
				selectedStartInterval.StartDateTime,
				selectedEndInterval.EndDateTime);

			// Only the export call is guarded here. Failures are shown to the user in a message
			// box rather than rethrown.
			try
			{
				Export(AppOptions.FileFormat.Name, heatMapData, heatMapTitleViewModel);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		private void ExportAllInterval()
		{
			try
			{
				// The whole body is guarded, so errors while building the title or fetching the
				// full data also end in a message box.
				var dateRange = new DateRange(Model.InitialReportRequest.StartDate,
					Model.InitialReportRequest.EndDate);

				var timeRange = new TimeRange(Model.InitialReportRequest.StartTimeOfDaty,
					Model.InitialReportRequest.EndTimeOfDaty);

				var daysOfWeek = Model.InitialReportRequest.DaysOfWeek;

				HeatMapData heatMapData = Model.GetFullData();

				var heatMapTitleViewModel = new HeatMapChannelReportTitleFullRangeViewModel(Channel.Name, timeRange,
					daysOfWeek, dateRange);

				Export(AppOptions.FileFormat.Name, heatMapData, heatMapTitleViewModel);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		private void Export(string fileFormatName, HeatMapData heatMapData,
			HeatMapChannelReportTitleViewModel titleViewModel)
		{
			// The report name is the localized heat-map report label, a space, and the channel
			// name.
			var reportProperties = new ImageReportProperties(TelreRex.Client.Localization.Global.Language.HeatMapReport + " " + titleViewModel.ChannelName,
				fileFormatName);

			// The null-conditional chain yields a null background when the player has no cell view
			// model or no current frame.
			BitmapSource backgroundVideo = VideoCellViewModel.ArchiveVideoCellViewModel?.CurrentFrame?.Image;

			// A separate control view model is built for the image, so the on-screen control keeps
			// its own data. It takes the current evaluation function and color list.
			var heatMapControlViewModel = new HeatMapControlViewModel
			{
				EvaluationFunction = HeatMapViewModel.EvaluationFunction,
				SelectedColorScheme = SelectedColorScheme.ColorsList,
				HeatMapData = heatMapData
			};

			// Passes the stored opacity, not the inverted slider value.
			var heatMapChannelReportPngExportViewModel = new HeatMapChannelReportPNGExportViewModel(
				backgroundVideo,
				PresentationParams.HeatMapOpacity,
				heatMapControlViewModel,
				titleViewModel, SelectedColorScheme.SampleGradientBrush);

			var pngExport = new HeatMapChannelReportPNGExport
			{
				DataContext = heatMapChannelReportPngExportViewModel
			};

			// The PNG view is wrapped in PeopleCounterPngExport before being handed to
			// ReportService.SaveReport.
			var peopleCounterPngExport = new PeopleCounterPngExport(pngExport);

			ReportService.SaveReport(reportProperties, peopleCounterPngExport);
		}

		protected override async Task InitializeAsync()
		{
			// A scheme already set through PresentationParams is kept. Otherwise the first
			// available scheme is chosen.
			if (SelectedColorScheme == null)
			{
				SelectedColorScheme = AvailableColorSchemes.FirstOrDefault();
			}

			// Inverts the stored value for the slider. For example, a stored 0.25 becomes 0.75,
			// and OnPropertyChanged then writes back 1 − 0.75 = 0.25, which leaves it unchanged.
			HeatMapOpacity = 1.0 - PresentationParams.HeatMapOpacity;

			// At this point HeatMapViewModel does not exist yet, so OnPropertyChanged only updates
			// the saturation text.
			IntensityFactor = PresentationParams.IntensityFactor;

			// Both texts are set explicitly because the assignments above may not raise a change
			// when the value is already equal.
			SetOpacityDisplayText();

			SetSaturationDisplayText();

			// Must run after the scheme and intensity are set, because it reads both.
			ConstructHeatMapMethod();

			// Created with no model. SwitchTo then points it at the report's source channel.
			VideoCellViewModel = ViewModelFactory.CreateViewModel<OneFrameArchivePlayerViewModel>(null, null);

			VideoCellViewModel.SwitchTo(Model.SourceMarker);

			DateTime? firstIntervalStartTime = Model.AllIntervals.FirstOrDefault()?.StartDateTime;

			// The archive is only touched when there is at least one interval. Records are flushed
			// before rewinding, and RecordsIsFlushing stays true during the wait.
			if (firstIntervalStartTime != null)
			{
				RecordsIsFlushing = true;
				// ConfigureAwait(true) resumes on the captured context, so the property
				// assignments that follow run there.
				await VideoCellViewModel.FlushRecordsIfNeededAsync(firstIntervalStartTime.Value, _lifeTime.Token)
					.ConfigureAwait(true);
				RecordsIsFlushing = false;

				// Returning here also skips base.InitializeAsync.
				if (IsCancellationRequested)
				{
					return;
				}

				VideoCellViewModel.ArchivePlayer?.RewindToPosition(firstIntervalStartTime.Value);

				// True only when the player exists and its records snapshot contains at least one
				// day.
				HasArchiveRecords = VideoCellViewModel.ArchivePlayer?.RecordsSource.Days.GetSnapshot().Any() ?? false;
			}

			await base.InitializeAsync();
		}

		/// <summary>
		/// Subscriptions are removed and the lifetime disposed before children are torn down. The
		/// intervals are cleared before disposal, and the player is destroyed and released last.
		/// </summary>
		protected override Task CloseAsync()
		{
			HeatMapViewModel?.Destroy();

			SecurityCommandsTags.ExportReportCommandTag.CanExecuteChanged -= ExportCommandTagOnCanExecuteChanged;

			Model.PropertyChanged -= OnDataMatrixChanged;

			_lifeTime.Dispose();

			_intervals.Clear();
			_intervals.Dispose();

			VideoCellViewModel.Destroy();
			VideoCellViewModel = null;

			return base.CloseAsync();
		}

		/// <summary>
		/// Only the three presentation properties get special handling here. Every change still
		/// reaches the base implementation at the end.
		/// </summary>
		protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(SelectedColorScheme))
			{
				// Skipped when the scheme has no color list, or before the control exists (before
				// initialization, or when there are no intervals).
				if (SelectedColorScheme.ColorsList != null && HeatMapViewModel != null)
				{
					HeatMapViewModel.SelectedColorScheme = SelectedColorScheme.ColorsList;
				}
			}
			else if (e.PropertyName == nameof(IntensityFactor))
			{
				if (HeatMapViewModel != null)
				{
					// Changes the existing evaluation function in place instead of replacing it.
					HeatMapViewModel.EvaluationFunction.SliderToPower = IntensityFactor;
				}

				SetSaturationDisplayText();
			}
			else if (e.PropertyName == nameof(HeatMapOpacity))
			{
				// Inverse of the mapping in InitializeAsync. For example, a slider value of 0.8 is
				// stored as 0.2.
				PresentationParams.HeatMapOpacity = 1.0 - HeatMapOpacity;

				SetOpacityDisplayText();
			}

			base.OnPropertyChanged(e);
		}

		private void SetOpacityDisplayText()
		{
			// N0 rounds to whole numbers, so a slider value of 0.756 shows as "76 %". Group and
			// decimal symbols follow the current culture.
			OpacityDisplayText = $"{HeatMapOpacity * 100:N0} %";
		}

		private void SetSaturationDisplayText()
		{
			// Positive values get an explicit plus sign and two decimals, so 0.5 gives "+0.50" and
			// -0.5 gives "-0.50". Zero shows without a sign as "0.00".
			SaturationDisplayText = IntensityFactor > 0 ? $"+{IntensityFactor:N2}" : $"{IntensityFactor:N2}";
		}

		private void OnDataMatrixChanged(object obj, PropertyChangedEventArgs e)
		{
			// Other model property changes are ignored. New data is pushed into the control, and
			// the selected-interval command is re-queried because its check depends on that data.
			if (e.PropertyName == nameof(HeatMapChannelReportModel.ResultData))
			{
				HeatMapViewModel.HeatMapData = Model.ResultData;

				_selectedIntervalExportCommand.RaiseCanExecuteChanged();
			}
		}

		private void ConstructHeatMapMethod()
		{
			// With no intervals, neither the control nor the no-data flag is set, so both stay at
			// their defaults.
			if (Model.AllIntervals.Count > 0)
			{
				HeatMapViewModel = ViewModelFactory.CreateViewModel<HeatMapControlViewModel>();

				HeatMapViewModel.SelectedColorScheme = SelectedColorScheme.ColorsList;
				// Seeded with the current intensity. Later IntensityFactor changes adjust its
				// SliderToPower in OnPropertyChanged.
				HeatMapViewModel.EvaluationFunction = new HeatMapEvaluationFunction(IntensityFactor);
				HeatMapViewModel.HeatMapData = Model.ResultData;

				CanShowNoDataMessage = true;
			}
		}
	}
}
