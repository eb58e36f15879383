using ConfigGUI.Model.Data;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.Base;

/// <summary>
/// The parking groups of one analytics server, through its parking API.
/// </summary>
public sealed class ParkingGroupManipulation : IParkingGroupManipulation
{
    private readonly AnalyticServiceHttp _httpService;
    private readonly RequestParameters _parameters;

    public ParkingGroupManipulation(AnalyticServiceHttp httpService, Uri serviceUri)
    {
        _httpService = httpService;
        _parameters = httpService.RequestParameters.With(parameters => parameters.ServerAddress = serviceUri);
    }

    public async Task<ParkingGroup?> UploadAsync(AddParkingGroup addParkingGroup, CancellationToken cancellationToken)
        => await _httpService.Parking.AddParkingGroupAsync(addParkingGroup, _parameters, cancellationToken);

    public async Task<ParkingGroup?> UpdateAsync(ModifyParkingGroup parkingGroup, CancellationToken cancellationToken)
        => await _httpService.Parking.EditParkingGroupAsync(parkingGroup, _parameters, cancellationToken);

    public Task<bool> DeleteAsync(DeleteRequest deleteParkingGroupRequest, CancellationToken cancellationToken)
        => _httpService.Parking.DeleteParkingGroupAsync(deleteParkingGroupRequest, _parameters, cancellationToken);

    public async Task<IReadOnlyList<ParkingGroup>?> GetGroupsAsync(CancellationToken cancellationToken)
        => await _httpService.Parking.GetAllParkingGroupsAsync(_parameters, cancellationToken);
}
