/*
 * Wraps one TimeProfile for display together with its list number. Whenever the profile reports a
 * change, it re-raises a change for all of its own properties, so computed values such as IsAllDay
 * refresh in bindings. The constructor subscribes to the profile, and the subscription is removed
 * on close.
 */
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using System.ComponentModel;
using System.Threading.Tasks;
using Catel.IoC;

namespace TelreRex.Client.ViewModels;

public class TimeZoneViewModel : ViewModelBase
{
    public static readonly PropertyData TimeZoneNumberProperty = RegisterProperty<TimeZoneViewModel, int>(nameof(TimeZoneNumber));
    public int TimeZoneNumber
    {
        get => GetValue<int>(TimeZoneNumberProperty);
        set => SetValue(TimeZoneNumberProperty, value);
    }
    
    public static readonly PropertyData ModelProperty = RegisterProperty<TimeZoneViewModel, TimeProfile>(nameof(Model));
    public TimeProfile Model
    {
        get => GetValue<TimeProfile>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    /// <summary>
    /// The value is computed on each read and is not stored. It is updated in the view only through
    /// the all-properties notification raised by OnProfileChanged.
    /// </summary>
    public bool IsAllDay => Model.TimeRange.Equals(TimeRange.AllDay);
    
    public TimeZoneViewModel(TimeProfile timeProfile)
    {
        Model = timeProfile;
        Model.PropertyChanged += OnProfileChanged;
    }

    protected override Task CloseAsync()
    {
        Model.PropertyChanged -= OnProfileChanged;
        return base.CloseAsync();
    }

    private void OnProfileChanged(object? sender, PropertyChangedEventArgs e)
    {
        RaisePropertyChanged(string.Empty);
    }
}
