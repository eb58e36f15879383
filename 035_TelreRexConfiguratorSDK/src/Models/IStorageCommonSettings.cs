/*
 * Storage settings for MDR and archive encryption; the encryption password is write-only and its
 * enabled flag read-only.
 */
namespace TelreRex.Configurator.SDK.Models;

public interface IStorageCommonSettings : ISettings
{
    bool IsMDRSupported { get; }
    bool IsMDREnabled { get; set; }
    bool IsArchiveEncryptionSupported { get; }
    bool IsArchiveEncryptionEnabled { get; }

    string ArchiveEncryptionPassword { set; }
}
