using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models.Perco;

namespace TelreRex.Integrations.PercoWeb.Services;

/// <summary>
/// Adds the persons of the access-control server to the analytics database, each under its full
/// name, with its photo and, as its info, its id there; a person already added counts as done.
/// </summary>
public class Synchronizer(Uri uri, string login, AnalyticServiceHttp service) : ISynchronizer
{
    public async Task<bool> SynchronizePersonAsync(PersonWithPhoto personWithPhoto, ISynchronizePersonReporter synchronizePersonReporter, CancellationToken cancellationToken)
    {
        var names = (personWithPhoto.Name ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (names.Length < 2)
        {
            synchronizePersonReporter.InvalidFio(personWithPhoto.Name ?? string.Empty);
            return false;
        }
        if (personWithPhoto.PhotoBase64 is not { Length: > 0 })
        {
            synchronizePersonReporter.PhotoIsRequired(personWithPhoto.Name);
            return false;
        }
        try
        {
            await service.FaceRecognition.AddPersonAsync(new PersonData
            {
                LastName = names[0],
                FirstName = names[1],
                MiddleName = string.Join(' ', names.Skip(2)),
                Information = personWithPhoto.Id.ToString(),
                Photo = personWithPhoto.PhotoBase64
            }, cancellationToken);
            return true;
        }
        catch (PersonAlreadyExistException)
        {
            return true;
        }
        catch (TooManyFacesException)
        {
            synchronizePersonReporter.ThereAreManyFacesInPhoto(personWithPhoto.Name);
            return false;
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            AnalyticsServersManager.Report(exception, uri, login, synchronizePersonReporter);
            return false;
        }
    }

    /// <summary>
    /// The analytics server reads plates in Latin letters: a number with Cyrillic ones is reported.
    /// </summary>
    public bool ValidateCars(IReadOnlyList<Car> cars, string name, IValidateCarsReporter validateCarsReporter)
    {
        var valid = true;
        foreach (var car in cars.Where(r => r.Number.Any(c => c is >= 'А' and <= 'я' or 'Ё' or 'ё')))
        {
            validateCarsReporter.CarNumberContainsCyrillicSymbols(car.Number, name);
            valid = false;
        }
        return valid;
    }
}
