/*
 * Holds one GPU's details for display: name, capacity, status, driver version, adapter type and
 * CUDA version, all as nullable strings. Each setter goes through RaisePropertyChanged so bound
 * views refresh. Values are stored as given, with no parsing, unit handling or validation.
 */
namespace ConfigGUI.ViewModel.EditChannelModules.Statistic;

public sealed class GpuInfoStatus : NotifyObject
{
    private string? _name;
    private string? _capacity;
    private string? _status;
    private string? _driverVersion;
    private string? _adapterType;
    private string? _cudaVersion;

    public string? Name
    {
        get => _name;
        set => RaisePropertyChanged(ref _name, value);
    }

    public string? Capacity
    {
        get => _capacity;
        set => RaisePropertyChanged(ref _capacity, value);
    }

    public string? Status
    {
        get => _status;
        set => RaisePropertyChanged(ref _status, value);
    }

    public string? DriverVersion
    {
        get => _driverVersion;
        set => RaisePropertyChanged(ref _driverVersion, value);
    }

    public string? AdapterType
    {
        get => _adapterType;
        set => RaisePropertyChanged(ref _adapterType, value);
    }

    public string? CudaVersion
    {
        get => _cudaVersion;
        set => RaisePropertyChanged(ref _cudaVersion, value);
    }
}
