/*
 * Holds an editable copy of NAT settings. The constructor copies each value from the NATSettings
 * object into properties that raise change notifications through SetProperty. It also records
 * whether excluding subnets is supported, which cannot change afterwards. Nothing here writes the
 * edited values back.
 */
using TelreRex.Configurator.SDK.Infrastructure;
using TelreRex.Settings;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class NatSettingsModel : NotifyObject
{
    private string _address;
    private bool _isEnabled;
    private int _httpPort;
    private int _rtspPort;
    private string _excludeSubnets;

    #region Properties

    public bool IsEnabled
    {
        get => _isEnabled; 
        set => SetProperty(ref _isEnabled, value);
    }

    public string Address
    {
        get => _address; 
        set => SetProperty(ref _address, value);
    }

    public int RtspPort
    {
        get => _rtspPort;
        set => SetProperty(ref _rtspPort, value);
    }

    public int HttpPort
    {
        get => _httpPort;
        set => SetProperty(ref _httpPort, value);
    }

    public string ExcludeSubnets
    {
        get => _excludeSubnets;
        set => SetProperty(ref _excludeSubnets, value);
    }

    /// <summary>
    /// Get-only, so it is fixed at construction. ExcludeSubnets is still copied and editable when
    /// this is false.
    /// </summary>
    public bool IsExcludeSubnetsSupported { get; }

    #endregion

    public NatSettingsModel(NATSettings settings, bool isExcludeSubnetsSupported)
    {
        IsEnabled = settings.IsEnabled;
        Address = settings.Address;
        HttpPort = settings.HttpPort;
        RtspPort = settings.RtspPort;
        ExcludeSubnets = settings.ExcludeSubnets;
        IsExcludeSubnetsSupported = isExcludeSubnetsSupported;
    }
}
