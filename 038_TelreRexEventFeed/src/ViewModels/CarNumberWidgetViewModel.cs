/*
 * Widget view model that hosts one child view model at a time: the realtime CarNumberViewModel, or
 * the CarNumberSettingsViewModel while the widget is in edit mode, switched whenever IsInEditMode
 * changes. On initialization it binds the injected event feed to the widget and tracks both
 * license plate recognition modules before showing the realtime view. Children are created with
 * the shared feed. On close the child is destroyed first and the feed is disposed afterwards.
 */
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using IViewModelFactory = Catel.MVVM.IViewModelFactory;

namespace TelreRex.EventFeed.ViewModels;

public class CarNumberWidgetViewModel : WidgetViewModelBase<CarNumberWidget>
{
    public static readonly PropertyData CurrentViewModelProperty = RegisterProperty(nameof(CurrentViewModel), typeof(IViewModel));
    public static readonly PropertyData DeviceListWidthProperty = RegisterProperty<CarNumberWidgetViewModel, double>(x => x.DeviceListWidth);

    public CarNumberWidgetViewModel(CarNumberWidget widget, IEventFeed carEventFeed, IViewModelFactory viewModelFactory) : base(widget)
    {
        CarEventFeed = carEventFeed ?? throw new ArgumentNullException(nameof(carEventFeed));
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
    }
    
    /// <summary>
    /// Catel keeps this property in step with the widget model's DeviceListWidth.
    /// </summary>
    [ViewModelToModel(nameof(CarNumberWidget.DeviceListWidth))]
    public double DeviceListWidth
    {
        get => GetValue<double>(DeviceListWidthProperty);
        set => SetValue(DeviceListWidthProperty, value);
    }

    public IViewModel CurrentViewModel
    {
        get => GetValue<IViewModel>(CurrentViewModelProperty);
        private set => SetValue(CurrentViewModelProperty, value);
    }

    private IEventFeed CarEventFeed { get; }
    private IViewModelFactory ViewModelFactory { get; }

    protected override Task InitializeAsync()
    {
        CarEventFeed.Initialize(Widget);
        CarEventFeed.TrackAnalyticsConnection(new AnalyticsModule[]
        {
            AnalyticsModules.LicensePlateRecognition,
            AnalyticsModules.NeuroLicensePlateRecognition
        });

        ShowRealtime();
        
        return base.InitializeAsync();
    }

    protected override void Suspend()
    {
        base.Suspend();

        // Only the realtime child is suspended; a settings child is left as is.
        if (CurrentViewModel is CarNumberViewModel findCarNumberViewModel)
        {
            findCarNumberViewModel.Suspend();
        }
    }

    private void ShowRealtime()
    {
        // The previous child is destroyed before being replaced, so only one child is alive at a
        // time.
        CurrentViewModel?.Destroy();
        CurrentViewModel = ViewModelFactory.CreateViewModel<CarNumberViewModel>(CarEventFeed);
    }

    private void ShowSettings()
    {
        CurrentViewModel?.Destroy();
        var searchCarNumberSettingsViewModel = ViewModelFactory.CreateViewModel<CarNumberSettingsViewModel>(CarEventFeed);
        // The settings view gets the widget assigned after creation, unlike the realtime view.
        searchCarNumberSettingsViewModel.Widget = Widget;
        CurrentViewModel = searchCarNumberSettingsViewModel;
    }

    protected override Task CloseAsync()
    {
        CurrentViewModel?.Destroy();
        CurrentViewModel = null;

        // Disposed after the child is destroyed because children were created with this feed.
        CarEventFeed.Dispose();

        return base.CloseAsync();
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        // Entering edit mode shows settings, and leaving it returns to the realtime view.
        if (e.PropertyName == nameof(IsInEditMode))
        {
            if (IsInEditMode) ShowSettings();
            else ShowRealtime();
        }
    }
}
