namespace TelreRex.Client.SDK;

/// <summary>
/// The cars registry of the analytics servers, cached (CarsDictionaryService).
/// </summary>
public interface ICarsDictionaryService
{
    /// <summary>
    /// The car's properties, or null when the server does not know it.
    /// </summary>
    Task<CarProperties> FindCarAsync(string carID, Marker source);

    /// <summary>
    /// Drops the cached car, so the next lookup asks the server again.
    /// </summary>
    void ForgetCar(string carID);
}
