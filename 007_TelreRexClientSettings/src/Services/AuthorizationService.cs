using System.IO;
using System.Security.Cryptography;

namespace TelreRex.ClientSettings.Services;

/// <summary>
/// Keeps the password of the settings as a salted hash in a file; the settings are open while no
/// password is set, and after a login with the right password.
/// </summary>
internal sealed class AuthorizationService : NotifyObject, IAuthorizationService
{
    private const int Iterations = 10_000;

    private readonly string _passwordFile;
    private bool _isLoggedIn;

    public AuthorizationService(string passwordFile)
    {
        _passwordFile = passwordFile ?? throw new ArgumentNullException(nameof(passwordFile));
    }

    public bool HasPassword => File.Exists(_passwordFile);

    public bool IsLoggedIn
    {
        get => _isLoggedIn;
        private set => SetProperty(ref _isLoggedIn, value);
    }

    public bool CheckPassword(string password)
    {
        if (!HasPassword || password is null)
        {
            return false;
        }

        var parts = File.ReadAllText(_passwordFile).Split(':');
        var salt = Convert.FromBase64String(parts[0]);
        return CryptographicOperations.FixedTimeEquals(Hash(password, salt), Convert.FromBase64String(parts[1]));
    }

    public void Login(string password)
    {
        if (CheckPassword(password))
        {
            IsLoggedIn = true;
        }
    }

    /// <summary>
    /// Sets a new password, replacing the old one; whoever sets it stays logged in.
    /// </summary>
    public void RegisterPassword(string password)
    {
        var salt = RandomNumberGenerator.GetBytes(16);
        Directory.CreateDirectory(Path.GetDirectoryName(_passwordFile)!);
        File.WriteAllText(_passwordFile, Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Hash(password, salt)));
        IsLoggedIn = true;
        OnPropertyChanged(nameof(HasPassword));
    }

    public void DeletePassword()
    {
        File.Delete(_passwordFile);
        OnPropertyChanged(nameof(HasPassword));
    }

    public void Dispose()
    {
        IsLoggedIn = false;
    }

    private static byte[] Hash(string password, byte[] salt)
        => Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 32);
}
