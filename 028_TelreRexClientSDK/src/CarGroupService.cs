namespace TelreRex.Client.SDK;

/// <summary>
/// Asks every active plate recognition for its car groups; a server that fails to answer is left
/// out, and a group that several servers hold (one ID) is listed once.
/// </summary>
public class CarGroupService(ICarRecognitionService carRecognitionService) : ICarGroupService
{
    private ICarRecognitionService CarRecognitionService { get; } = carRecognitionService ?? throw new ArgumentNullException(nameof(carRecognitionService));

    public async Task<IReadOnlyList<CarGroup>> GetAllGroupsAsync(CancellationToken cancellationToken)
    {
        var groups = new List<CarGroup>();
        foreach (var recognition in CarRecognitionService.GetAllActiveRecognizers())
        {
            try
            {
                groups.AddRange(await recognition.GetAllCarGroupsAsync(cancellationToken).ConfigureAwait(false));
            }
            catch (Exception) when (!cancellationToken.IsCancellationRequested)
            {
            }
        }

        return groups.GroupBy(group => group.ID).Select(same => same.First()).ToArray();
    }
}
