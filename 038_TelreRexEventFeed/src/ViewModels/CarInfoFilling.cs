using System.Collections.ObjectModel;
using TelreRex.Client.SDK;

namespace TelreRex.EventFeed.ViewModels;

/// <summary>
/// Reads one car-recognition server's registry (owners, groups, models, colours, conditions) for
/// the car dialogs, and makes the filter items of what it read.
/// </summary>
public class CarInfoFilling(ICarRecognition recognition)
{
    private ICarRecognition Recognition { get; } = recognition ?? throw new ArgumentNullException(nameof(recognition));

    public async Task<ObservableCollection<CarOwner>> FillCarOwnersAsync(CancellationToken cancellationToken)
        => new(await Recognition.GetAllCarOwnersAsync(cancellationToken).ConfigureAwait(true));

    public async Task<ObservableCollection<CarGroup>> FillCarGroupsAsync(CancellationToken cancellationToken)
        => new(await Recognition.GetAllCarGroupsAsync(cancellationToken).ConfigureAwait(true));

    public async Task<ObservableCollection<CarModel>> FillCarModelsAsync(CancellationToken cancellationToken)
        => new(await Recognition.GetAllCarModelsAsync(cancellationToken).ConfigureAwait(true));

    public async Task<ObservableCollection<CarColor>> FillCarColorsAsync(CancellationToken cancellationToken)
        => new(await Recognition.GetAllCarColorsAsync(cancellationToken).ConfigureAwait(true));

    public Task<IReadOnlyList<AlarmConditionDescription>> FillCarConditionsAsync(CancellationToken cancellationToken)
        => Recognition.GetAllCarConditionsAsync(cancellationToken);

    public ObservableCollection<SelectableCarGroup> CreateGroups(IEnumerable<CarGroupBase> groups)
        => new(groups.Select(x => new SelectableCarGroup { Group = x }));

    public ObservableCollection<SelectableCarColor> CreateColors(IEnumerable<CarColorBase> colors)
        => new(colors.Select(x => new SelectableCarColor { Color = x }));

    public ObservableCollection<SelectableAlarmCondition> CreateConditions(IEnumerable<AlarmConditionDescription> conditions)
        => new(conditions.Select(x => new SelectableAlarmCondition(x)));
}
