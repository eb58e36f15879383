using System.Collections.ObjectModel;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.UICommon;
using TimeZone = TelreRex.TimeZone;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The parts of the day of a video server, which the channels' recording modes follow: their
/// starts, and a part added or removed.
/// </summary>
public class TimeZonesSettingsViewModel : SettingsPageViewModel<ServerTimeZonesSettings>
{
    private readonly IDispatcherService _dispatcherService;

    public ReadOnlyObservableCollection<TimeZoneViewModel> TimeZones { get; private set; }

    public Command AddTimeZoneCommand { get; }

    public Command RemoveTimeZoneCommand { get; }

    public TimeZonesSettingsViewModel(TimeZonesSettingsDescriptor descriptor, ITraceSystem traceSystem, IDispatcherService dispatcherService)
        : base(descriptor.CreateTimeZonesSettings, traceSystem)
    {
        _dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
        AddTimeZoneCommand = new Command(() => Model.AddTimeZone());
        RemoveTimeZoneCommand = new Command(() => Model.RemoveTimezone());
        FollowModel();
    }

    protected override void OnPropertyChanged(Catel.Data.AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // The settings read again bring their own parts of the day.
        if (e.PropertyName == nameof(Model) && _dispatcherService is not null)
            FollowModel();
    }

    private void FollowModel()
    {
        TimeZones = new ReadOnlyObservableCollection<TimeZoneViewModel>(new SynchronizedObservableCollection<TimeZoneViewModel, TimeZone>(Model.TimeZones,
            zone => new TimeZoneViewModel(zone), null, _dispatcherService));
        RaisePropertyChanged(nameof(TimeZones));
    }
}
