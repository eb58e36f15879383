using TelreRex.Client.ViewModels;

namespace TelreRex.Client.SDK;

/// <summary>
/// The persons of the analytics servers' face databases, with their photos (PersonsDictionaryService).
/// </summary>
public interface IPersonsDictionaryService
{
    Task<PersonInfoViewModel?> GetPersonDataAsync(string personID, Marker source, bool withPhoto = true);

    Task FetchPhotoTaskAsync(PersonInfoViewModel personViewModel, Marker source, CancellationToken cancellationToken);

    Task<IReadOnlyList<PersonInfoViewModel>> GetAllPersonsAsync(Marker source);
}
