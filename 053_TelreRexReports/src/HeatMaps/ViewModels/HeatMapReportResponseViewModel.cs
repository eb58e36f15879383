/*
 * Wraps a heat-map report model for display as a carousel of per-channel reports. Its channel item
 * view models mirror Model.ChannelReports through a collection that creates each item via the
 * factory and destroys it on removal. The left and right commands step SelectedChannelReport
 * around that list with wrap-around, and IsSearchInProgress copies the model's flag whenever the
 * model reports a change.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.UICommon;

namespace TelreRex.Reports.HeatMaps.ViewModels;

/// <summary>
/// Response view model for HeatMap report
/// </summary>
internal class HeatMapReportResponseViewModel : ViewModelBase {
    /// <summary>
    /// Owns the item view models. ChannelReportsList is a read-only view over it, so the UI cannot
    /// add or remove items directly.
    /// </summary>
    private readonly ObservableViewModelCollection<HeatMapChannelReportItemViewModel, HeatMapChannelReportModel>
        _channelReportsViewModels;

    public ReadOnlyObservableCollection<HeatMapChannelReportItemViewModel> ChannelReportsList { get; }

    /// <summary>
    /// Registered property for SelectedChannelReport
    /// </summary>
    public static readonly PropertyData SelectedChannelReportProperty =
        RegisterProperty<HeatMapReportResponseViewModel, HeatMapChannelReportItemViewModel>(x =>
            x.SelectedChannelReport);

    /// <summary>
    /// Registered property for IsSearchInProgress
    /// </summary>
    public static readonly PropertyData IsSearchInProgressProperty =
        RegisterProperty<HeatMapReportResponseViewModel, bool>(x => x.IsSearchInProgress);

    /// <summary>
    /// Registered property for Model
    /// </summary>
    public static readonly PropertyData ModelProperty =
        RegisterProperty<HeatMapReportResponseViewModel, HeatMapReportModel>(x => x.Model);

    /// <summary>
    /// Gets or sets a value indicating whether IsSearchInProgress
    /// </summary>
    public bool IsSearchInProgress {
        get { return GetValue<bool>(IsSearchInProgressProperty); }
        private set { SetValue(IsSearchInProgressProperty, value); }
    }

    /// <summary>
    /// Gets or sets SelectedChannelReport
    /// </summary>
    public HeatMapChannelReportItemViewModel SelectedChannelReport {
        get { return GetValue<HeatMapChannelReportItemViewModel>(SelectedChannelReportProperty); }
        set { SetValue(SelectedChannelReportProperty, value); }
    }

    /// <summary>
    /// Gets the NavigateToLeftCommand command
    /// </summary>
    public Command NavigateToLeftCommand { get; }

    /// <summary>
    /// Gets the NavigateToRightCommand command
    /// </summary>
    public Command NavigateToRightCommand { get; }

    /// <summary>
    /// Catel treats this as the model, so its property changes reach OnModelPropertyChanged;
    /// IEditableObject support is off, so Catel does not call BeginEdit/CancelEdit on it.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    private HeatMapReportModel Model {
        get { return GetValue<HeatMapReportModel>(ModelProperty); }
        set { SetValue(ModelProperty, value); }
    }

    private IViewModelFactory ViewModelFactory { get; }

    /// <summary>
    /// Constructor
    /// </summary>
    public HeatMapReportResponseViewModel(HeatMapReportModel model, IViewModelFactory viewModelFactory) {
        Model = model ?? throw new ArgumentNullException(nameof(model));
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        NavigateToLeftCommand = new Command(LeftReport);
        NavigateToRightCommand = new Command(RightReport);

        // Seeds the flag once here, since OnModelPropertyChanged only reacts to later changes.
        IsSearchInProgress = Model.IsSearchInProgress;
        _channelReportsViewModels =
            new ObservableViewModelCollection<HeatMapChannelReportItemViewModel, HeatMapChannelReportModel>(
                Model.ChannelReports, CreateChannelReportViewModel, DeleteChannelReportViewModel);
        ChannelReportsList = new ReadOnlyObservableCollection<HeatMapChannelReportItemViewModel>(_channelReportsViewModels);
    }


    /// <summary>
    /// Only IsSearchInProgress is copied across; other model property changes go straight to the
    /// base handling.
    /// </summary>
    protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
        if (e.PropertyName == nameof(Model.IsSearchInProgress)) {
            IsSearchInProgress = Model.IsSearchInProgress;
        }
       
        base.OnModelPropertyChanged(sender, e);
    }


    /// <summary>
    /// Preselects the first channel so the view has a current item; with an empty list the
    /// selection stays null.
    /// </summary>
    protected override Task InitializeAsync() {
        if (ChannelReportsList.Count > 0) {
            SelectedChannelReport = ChannelReportsList[0];
        }
        return base.InitializeAsync();
    }

    /// <summary>
    /// Clears first so every item passes through the delete callback and is destroyed before the
    /// collection is disposed.
    /// </summary>
    protected override Task CloseAsync() {
        _channelReportsViewModels.Clear();
        _channelReportsViewModels.Dispose();
        return base.CloseAsync();
    }

    private static void DeleteChannelReportViewModel(HeatMapChannelReportItemViewModel viewModel) {
        viewModel.Destroy();
    }

    private HeatMapChannelReportItemViewModel CreateChannelReportViewModel(HeatMapChannelReportModel model) {
        return ViewModelFactory.CreateViewModel<HeatMapChannelReportItemViewModel>(model);
    }

    /// <summary>
    /// Moves forward and wraps the last item to the first. With 3 items, index 2 becomes 0 and
    /// index 1 becomes 2. A selection not in the list (including null) restarts at 0.
    /// </summary>
    private void RightReport() {
        var idx = ChannelReportsList.IndexOf(SelectedChannelReport);
        if (idx < 0) {
            idx = 0;
        }
        else if (idx >= ChannelReportsList.Count-1) {
            idx = 0;
        }
        else {
            idx += 1;
        }

        SelectedChannelReport = GetReportByIndex(idx);
    }

    /// <summary>
    /// Moves backward and wraps the first item to the last. With 3 items, index 0 becomes 2 and
    /// index 2 becomes 1. An unknown selection goes to 0.
    /// </summary>
    private void LeftReport() {
        var idx = ChannelReportsList.IndexOf(SelectedChannelReport);
        if (idx < 0) {
            idx = 0;
        }
        else if( idx < 1) {
            idx = ChannelReportsList.Count - 1;
        }
        else {
            idx -= 1;
        }

        SelectedChannelReport = GetReportByIndex(idx);
    }

    /// <summary>
    /// Bounds-checks so navigation on an empty list yields null instead of throwing. For example,
    /// RightReport on 0 items asks for index 0, which fails the Count check.
    /// </summary>
    private HeatMapChannelReportItemViewModel GetReportByIndex(int idx) {
        if (idx < 0) {
            return null;
        }

        if (idx >= ChannelReportsList.Count) {
            return null;
        }

        return ChannelReportsList[idx];
    }
}
