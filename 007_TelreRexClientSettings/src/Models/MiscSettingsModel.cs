/*
 * Serializable settings that hold the auto-run flag. The private field is the data member, and the
 * property raises change notifications. Default returns the flag as false.
 */
using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.ClientSettings.Models;

[DataContract(Namespace = "")]
[EnterpriseAttribute]
internal class MiscSettingsModel : NotifyObject
{
    [DataMember]
    private bool _autoRunApp;
    public bool AutoRunApp
    {
        get => _autoRunApp;
        set => SetProperty(ref _autoRunApp, value);
    }

    public static MiscSettingsModel Default() => new MiscSettingsModel();
}
