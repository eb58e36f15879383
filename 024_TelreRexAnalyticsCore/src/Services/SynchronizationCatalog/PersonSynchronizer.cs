using Microsoft.Extensions.Logging;
using TelreRex.EntityCatalog.SDK;
using TelreRex.EntityCatalog.SDK.Models;

namespace TelreRex.Analytics.Core.Services.SynchronizationCatalog;

/// <summary>
/// Keeps the server's persons (with their photos and groups) and the car owners in line with the
/// entity catalog: full passes through SyncAsync, single change notifications through the Insert,
/// Update and Delete methods, whose failures are logged as warnings. A person keeps the catalog's
/// id as its source; a car owner has the catalog person's id.
/// </summary>
internal class PersonSynchronizer
{
    private const string SourceName = "EntityCatalog";
    private const int PageSize = 100;

    private readonly IEntityCatalogClient _catalogClient;
    private readonly IPersonManagementService _personRepository;
    private readonly ILicensePlateRepository _autoRepository;
    private readonly ILogger _logger;

    public PersonSynchronizer(IEntityCatalogClient catalogClient, IPersonManagementService personRepository,
        ILicensePlateRepository autoRepository, ILogger logger)
    {
        _catalogClient = catalogClient;
        _personRepository = personRepository;
        _autoRepository = autoRepository;
        _logger = logger;
    }

    public async Task SyncAsync(CancellationToken cancellationToken)
    {
        var start = DateTime.UtcNow;
        var existing = await LocalPersonsAsync(cancellationToken);
        var owners = (await _autoRepository.GetAllCarOwnersAsync(cancellationToken)).Select(o => o.ID).ToHashSet();
        var processed = new HashSet<Guid>();
        int inserted = 0, updated = 0;

        for (var page = 1; !cancellationToken.IsCancellationRequested; page++)
        {
            var response = await _catalogClient.ListPersonsAsync(new ListPersonsOptions(page, PageSize), cancellationToken);
            if (response.Items == null || response.Items.Count == 0)
                break;
            foreach (var person in response.Items)
            {
                processed.Add(person.Id);
                if (await TryAsync(() => existing.TryGetValue(person.Id, out var local)
                        ? EditPersonAsync(local, Information(person.FirstName, person.Patronymic, person.LastName, person.Gender, person.BirthDate),
                            Groups(person.Groups), cancellationToken)
                        : AddPersonAsync(person, cancellationToken), person.Id))
                    _ = existing.ContainsKey(person.Id) ? updated++ : inserted++;
                await TryAsync(() => SaveOwnerAsync(person.Id, person.FirstName, person.Patronymic, person.LastName, owners.Contains(person.Id),
                    cancellationToken), person.Id);
            }
            if (response.Page >= response.TotalPages)
                break;
        }

        var deleted = 0;
        foreach (var gone in existing.Keys.Except(processed))
            if (await TryAsync(() => DeleteLocalPersonAsync(existing[gone].ID, cancellationToken), gone))
                deleted++;
        foreach (var gone in owners.Except(processed))
            await TryAsync(() => _autoRepository.DeleteCarOwnerAsync(new DeleteRequest(new UnknownUser()) { ID = gone }, cancellationToken), gone);

        _logger.LogInformation("Full Sync Persons: {D}s. Inserted: {Inserted}, Updated: {Updated}, Deleted: {Deleted}",
            (DateTime.UtcNow - start).TotalSeconds, inserted, updated, deleted);
    }

    public async Task InsertPersonAsync(PersonResponse person, CancellationToken token)
    {
        await TryAsync(() => AddPersonAsync(person, token), person.Id);
        await TryAsync(() => SaveOwnerAsync(person.Id, person.FirstName, person.Patronymic, person.LastName, false, token), person.Id);
    }

    /// <summary>
    /// Fields the change leaves out (null) keep their values.
    /// </summary>
    public async Task UpdatePersonAsync(Guid personId, PersonChangeSet changes, CancellationToken token)
    {
        await TryAsync(async () =>
        {
            var local = (await LocalPersonsAsync(token)).TryGetValue(personId, out var found) ? found
                : throw new ArgumentException($"Person '{personId}' not found!");
            var was = local.PersonInformation;
            var information = Information(changes.FirstName ?? was.FirstName, changes.Patronymic ?? was.MiddleName, changes.LastName ?? was.LastName,
                changes.Gender, changes.BirthDate);
            information.Gender = changes.Gender == null ? was.Gender : information.Gender;
            information.Birthdate = changes.BirthDate == null ? was.Birthdate : information.Birthdate;
            var groups = changes.GroupIds == null ? local.Groups
                : (await _personRepository.GetAllGroupsAsync(token)).Where(g => changes.GroupIds.Contains(g.ID)).ToList();
            await EditPersonAsync(local, information, groups, token);
            await SaveOwnerAsync(personId, information.FirstName, information.MiddleName, information.LastName, true, token);
        }, personId);
    }

    public async Task DeletePersonAsync(Guid personId, CancellationToken token)
    {
        await TryAsync(() => DeletePersonCoreAsync(personId, token), personId);
        await TryAsync(() => _autoRepository.DeleteCarOwnerAsync(new DeleteRequest(new UnknownUser()) { ID = personId }, token), personId);
    }

    private async Task DeletePersonCoreAsync(Guid personId, CancellationToken token)
    {
        if ((await LocalPersonsAsync(token)).TryGetValue(personId, out var local))
            await DeleteLocalPersonAsync(local.ID, token);
    }

    private Task DeleteLocalPersonAsync(Guid localId, CancellationToken token) =>
        _personRepository.DeletePersonAsync(new ModifyObjectRequest(new UnknownUser()) { PersistentID = localId }, token);

    /// <summary>
    /// The persons that came from the catalog, by their catalog id.
    /// </summary>
    private async Task<Dictionary<Guid, FaceClassProperties>> LocalPersonsAsync(CancellationToken token) =>
        (await _personRepository.GetAllPersonsAsync(new GetAllPersonsRequest(new UnknownUser()) { NeedPhoto = false }, token))
        .Where(p => p.Source?.SourceName == SourceName && p.Source.SourceData?.Length == 16 && !p.IsDeleted)
        .ToDictionary(p => new Guid(p.Source.SourceData));

    /// <summary>
    /// A new person needs the catalog's photo, from which the face is identified.
    /// </summary>
    private async Task AddPersonAsync(PersonResponse person, CancellationToken token)
    {
        var photo = await _catalogClient.GetPersonOriginalPhotoAsync(person.Id, token);
        await _personRepository.AddPersonAsync(new PersonAddRequest(new UnknownUser())
        {
            PersonInformation = Information(person.FirstName, person.Patronymic, person.LastName, person.Gender, person.BirthDate),
            Source = new ClassSource { SourceName = SourceName, SourceData = person.Id.ToByteArray() },
            Photo = Photo.Detect(photo.Content),
            Groups = Groups(person.Groups),
        }, token);
    }

    private Task EditPersonAsync(FaceClassProperties local, PersonInformation information, IReadOnlyList<PersonGroup> groups, CancellationToken token) =>
        _personRepository.EditPersonAsync(new EditPersonRequest(new UnknownUser())
        {
            PersonID = local.ID, PersonInformation = information, Groups = groups, Comment = local.Information,
        }, token);

    private Task SaveOwnerAsync(Guid id, string firstName, string middleName, string lastName, bool exists, CancellationToken token)
    {
        var owner = new EditCarOwner(new UnknownUser()) { ID = id, FirstName = firstName, MiddleName = middleName, LastName = lastName };
        return exists ? _autoRepository.EditCarOwnerAsync(owner, token) : _autoRepository.AddCarOwnerAsync(owner, token);
    }

    private static PersonInformation Information(string firstName, string middleName, string lastName, PersonGender? gender, DateOnly? birthDate)
    {
        var information = PersonInformation.FromName(firstName, middleName, lastName);
        information.Gender = gender switch { PersonGender.Male => Gender.Male, PersonGender.Female => Gender.Female, _ => Gender.Unknown };
        information.Birthdate = birthDate?.ToDateTime(TimeOnly.MinValue) ?? default;
        return information;
    }

    private static IReadOnlyList<PersonGroup> Groups(IReadOnlyCollection<GroupResponse> groups) =>
        groups.Select(g => new PersonGroup { ID = g.Id, Name = g.Name, Color = SyncUtils.ParseHexColor(g.Color) }).ToList();

    private async Task<bool> TryAsync(Func<Task> action, Guid personId)
    {
        try
        {
            await action();
            return true;
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Failed sync for Person {PersonId}", personId);
            return false;
        }
    }
}
