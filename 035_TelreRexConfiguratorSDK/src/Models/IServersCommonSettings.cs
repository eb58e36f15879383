/*
 * Settings covering time, NTP, timezone, archive encryption, MDR, SNMP and auth server. Most
 * values come with an AreXTheSame flag, and several are nullable.
 */
namespace TelreRex.Configurator.SDK.Models;

public interface IServersCommonSettings : ISettings
{
    bool AreServersTimeTheSame { get; }
    /// <summary>
    /// Time is exposed only as an approximate value and is set through SetDateTime.
    /// </summary>
    DateTime ApproximateTime { get; }
    void SetDateTime(DateTime value);

    bool AreNtpServerAddressTheSame { get; }
    string NtpServerAddress { get; set; }
    bool AreTimezoneOffsetTheSame { get; }
    TimeSpan TimezoneOffset { get; set; }

    bool AreArchiveEncryptionTheSame { get; }
    bool AreArchiveEncryptionSupported { get; }
    bool? AreArchiveEncryptionEnabled { get; }
    /// <summary>
    /// Write-only, so the password cannot be read back through this interface.
    /// </summary>
    string ArchiveEncryptionPassword { set; }

    bool AreMDRSupported { get; }
    bool AreMDREnabledTheSame { get; }
    /// <summary>
    /// Get-only here, while IStorageCommonSettings.IsMDREnabled and ISnmpSettings.IsSNMPEnabled are
    /// settable.
    /// </summary>
    bool? AreMDREnabled { get; }

    bool AreSNMPExist { get; }
    bool AreSNMPEnabledTheSame { get; }
    bool? AreSNMPEnabled { get; }

    string SNMPTrapAddress { get; set; }
    bool AreSNMPTrapAddressTheSame { get; }

    uint? SNMPTrapPort { get; set; }
    bool AreSNMPTrapPortTheSame { get; }

    bool AreAuthServersSupported { get; }

    bool? AreAuthServersEnabled { get; set; }
    bool AreAuthServersEnabledTheSame { get; }

    string AuthServersAddress { get; set; }
    bool AreAuthServersAddressTheSame { get; }

    uint? AuthServersPort { get; set; }
    bool AreAuthServersPortTheSame { get; }
}
