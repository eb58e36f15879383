/*
 * Holds one network adapter's details for display: name, IP, mask, gateway, speed and type. Every
 * setter goes through RaisePropertyChanged, so bound views update when a value is replaced. All
 * values are nullable strings, stored as given with no parsing or validation.
 */
namespace ConfigGUI.ViewModel.EditChannelModules.Statistic;

public sealed class EthernetInfoStatus : NotifyObject
{
    private string? _name;
    private string? _ip;
    private string? _mask;
    private string? _gateway;
    private string? _speed;
    private string? _type;

    public string? Name
    {
        get => _name;
        set => RaisePropertyChanged(ref _name, value);
    }

    public string? Ip
    {
        get => _ip;
        set => RaisePropertyChanged(ref _ip, value);
    }

    public string? Mask
    {
        get => _mask;
        set => RaisePropertyChanged(ref _mask, value);
    }

    public string? Gateway
    {
        get => _gateway;
        set => RaisePropertyChanged(ref _gateway, value);
    }

    public string? Speed
    {
        get => _speed;
        set => RaisePropertyChanged(ref _speed, value);
    }

    public string? Type
    {
        get => _type;
        set => RaisePropertyChanged(ref _type, value);
    }

}
