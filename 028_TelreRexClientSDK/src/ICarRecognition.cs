namespace TelreRex.Client.SDK;

/// <summary>
/// Per server licence plate recognition: plate events, the car registry (cars, owners, models,
/// colours, groups) and the alarms of its conditions.
/// </summary>
public interface ICarRecognition
{
    Task<LicensePlateAppearanceResponse> GetRecentEventsAsync(LastCarNumberRecognitionRequest request, CancellationToken cancellationToken);

    /// <summary>
    /// Returns ids only; GetEventsAsync then loads the events for those ids.
    /// </summary>
    Task<ObjectAppearanceIdResponse> FindEventsAsync(FindCarEventRequest request, CancellationToken cancellationToken);

    Task<LicensePlateAppearanceResponse> GetEventsAsync(GetEventsRequest request, CancellationToken cancellationToken);

    Task<LicensePlateAppearance> EditEventAsync(EditCarNumberRequest request, CancellationToken cancellationToken);

    Task<IReadOnlyList<CarGroup>> GetAllCarGroupsAsync(CancellationToken cancellationToken);

    Task<IReadOnlyList<CarOwner>> GetAllCarOwnersAsync(CancellationToken cancellationToken);

    Task<IReadOnlyList<CarColor>> GetAllCarColorsAsync(CancellationToken cancellationToken);

    Task<IReadOnlyList<CarModel>> GetAllCarModelsAsync(CancellationToken cancellationToken);

    Task<IReadOnlyList<AlarmConditionDescription>> GetAllCarConditionsAsync(CancellationToken cancellationToken);

    Task<IReadOnlyList<CarProperties>> GetAllCarsAsync(CancellationToken cancellationToken);

    Task<CarProperties> AddCarAsync(AddCarProperties request, CancellationToken cancellationToken);

    Task<CarOwner> AddOwnerAsync(AddCarOwner request, CancellationToken cancellationToken);

    Task<CarModel> AddModelAsync(AddCarModel request, CancellationToken cancellationToken);

    Task<CarColor> AddColorAsync(AddCarColor request, CancellationToken cancellationToken);

    /// <summary>
    /// The car with the number, or null when the registry has none.
    /// </summary>
    Task<CarProperties> FindCarAsync(FindCarRequest request, CancellationToken cancellationToken);

    Task<CarProperties> GetCarAsync(string carID, CancellationToken cancellationToken);

    Task<FindCarAlarmResponse> FindAlarmEventsAsync(FindCarAlarmEventsRequest request, CancellationToken cancellationToken);

    Task<CarAlarmAppearanceResponse> GetAlarmEventsAsync(GetCarAlarmEventsRequest request, CancellationToken cancellationToken);
}
