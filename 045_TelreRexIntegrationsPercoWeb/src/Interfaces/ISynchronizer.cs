/*
 * Pushes one person with photo to the target asynchronously, and checks a person's cars
 * synchronously.
 */
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models.Perco;

namespace TelreRex.Integrations.PercoWeb.Interfaces;

public interface ISynchronizer
{
    Task<bool> SynchronizePersonAsync(
        PersonWithPhoto personWithPhoto,
        ISynchronizePersonReporter synchronizePersonReporter,
        CancellationToken cancellationToken);

    /// <summary>
    /// Is synchronous and returns bool. The name identifies the owner in the reporter's messages
    /// about wrong country codes or Cyrillic symbols.
    /// </summary>
    bool ValidateCars(
        IReadOnlyList<Car> cars,
        string name,
        IValidateCarsReporter validateCarsReporter);
}
