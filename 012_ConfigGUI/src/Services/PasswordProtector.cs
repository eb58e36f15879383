using System.Security.Cryptography;
using System.Text;

namespace ConfigGUI.Services;

/// <summary>
/// Protects the passwords kept in the settings file with the machine's data protection key
/// (DPAPI): the file is shared by the users of this computer and useless on another one.
/// </summary>
public static class PasswordProtector
{
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("ConfigGUI.PasswordProtector");

    public static string Encrypt(string value)
    {
        var protectedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(value), Entropy, DataProtectionScope.LocalMachine);
        return Convert.ToBase64String(protectedBytes);
    }

    public static string Decrypt(string value)
    {
        var bytes = ProtectedData.Unprotect(Convert.FromBase64String(value), Entropy, DataProtectionScope.LocalMachine);
        return Encoding.UTF8.GetString(bytes);
    }
}
