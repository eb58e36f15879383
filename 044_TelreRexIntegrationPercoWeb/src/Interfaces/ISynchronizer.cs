/*
 * Pushes one person with a photo asynchronously and checks a car list under a name. Failures such
 * as a bad name, a missing photo or Cyrillic plate symbols go to the passed reporters.
 */
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using TelreRex.Integration.PercoWeb.Models.Perco;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Integration.PercoWeb.Interfaces;

public interface ISynchronizer
{
    Task<bool> SynchronizePersonAsync(PersonWithPhoto personWithPhoto, ISynchronizePersonReporter synchronizePersonReporter, CancellationToken cancellationToken);

    bool ValidateCars(IReadOnlyList<Car> cars, string name, IValidateCarsReporter validateCarsReporter);
}
