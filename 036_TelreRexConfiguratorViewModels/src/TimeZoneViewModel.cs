using Catel.Data;
using Catel.MVVM;
using TimeZone = TelreRex.TimeZone;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// One part of the day of a server (night, day, evening, morning by its index), whose start the time
/// zones control moves.
/// </summary>
public class TimeZoneViewModel : ViewModelBase
{
    public static readonly PropertyData ModelProperty = RegisterProperty<TimeZoneViewModel, TimeZone>(x => x.Model);
    public static readonly PropertyData InternalIndexProperty = RegisterProperty<TimeZoneViewModel, int>(x => x.InternalIndex);
    public static readonly PropertyData StartProperty = RegisterProperty<TimeZoneViewModel, TimeSpan>(x => x.Start);
    public static readonly PropertyData EndProperty = RegisterProperty<TimeZoneViewModel, TimeSpan>(x => x.End);

    [Model(SupportIEditableObject = false)]
    public TimeZone Model
    {
        get => GetValue<TimeZone>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public int InternalIndex => GetValue<int>(InternalIndexProperty);

    [ViewModelToModel]
    public TimeSpan Start
    {
        get => GetValue<TimeSpan>(StartProperty);
        set => SetValue(StartProperty, value);
    }

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public TimeSpan End => GetValue<TimeSpan>(EndProperty);

    public TimeZoneViewModel(TimeZone model)
    {
        Model = model ?? throw new ArgumentNullException(nameof(model));
    }
}
