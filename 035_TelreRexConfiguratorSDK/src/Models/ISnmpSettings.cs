/*
 * SNMP settings for one server: an existence flag, an enable switch, trap address and trap port.
 */
namespace TelreRex.Configurator.SDK.Models;

public interface ISnmpSettings : ISettings
{
    bool IsSNMPExist { get; }
    bool IsSNMPEnabled { get; set; }

    string SNMPTrapAddress { get; set; }
    uint SNMPTrapPort { get; set; }
}
