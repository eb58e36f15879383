/*
 * Holds the current user's login, password, enterprise server address and logged-in state, and
 * optionally persists the credentials. Static factories build the service for each startup
 * outcome; the constructor logs in immediately when the data is complete enough. The Login methods
 * update the state and, through the private Serializer, write the encrypted login and password to
 * the common settings section "Auth". The static TryDeserialize methods read that section back
 * with a temporary Serializer. Setting IsLoggedIn raises LoggedIn for listeners.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Client.Models;

public class AuthenticationService : NotifyObject, IAuthenticationService, ICurrentUser
{
    private string _loginName = string.Empty;
    private string _password = string.Empty;

    private bool _isLoggedIn;
    private readonly Serializer? _serializer;
    private Uri? _enterpriseServerAddress;

    public event EventHandler? LoggedIn;

    /// <summary>
    /// Logs in immediately when the login is non-empty and the password is not null; an empty
    /// password still counts.
    /// </summary>
    private AuthenticationService(string login, string password, Uri? enterpriseServerAddress,
        UserId? userId, Serializer? serializer = null)
    {
        _serializer = serializer;
        _loginName = login;
        _enterpriseServerAddress = enterpriseServerAddress;
        _password = password;
        UserId = userId;
        if (!string.IsNullOrEmpty(LoginName) && Password != null)
        {
            LoginInternal();
        }
    }

    /// <summary>
    /// Null login and password, so the service starts logged out but can still persist later
    /// logins.
    /// </summary>
    public static AuthenticationService Failed(ICommonSettingsStorage commonSettings, AuthenticationServiceReporter reporter) =>
        new(null, null, null, null, new Serializer(commonSettings, reporter));

    /// <summary>
    /// The password is null, so the service starts logged out with the login and server address
    /// already filled in.
    /// </summary>
    public static AuthenticationService ManualEnterpriseFailed(EnterpriseConnectionInfo enterpriseConnectionInfo,
        ICommonSettingsStorage commonSettings, AuthenticationServiceReporter reporter) =>
        new(enterpriseConnectionInfo.Login, null, enterpriseConnectionInfo.ServerAddress, null,
            new Serializer(commonSettings, reporter));

    /// <summary>
    /// Logged in at construction when the stored login is non-empty.
    /// </summary>
    public static AuthenticationService LocalProfile(Credential credential, ICommonSettingsStorage commonSettings, AuthenticationServiceReporter reporter) =>
        new(credential.Login!, credential.Password!, null, null, new Serializer(commonSettings, reporter));

    public static AuthenticationService SuccessManualEnterprise(EnterpriseConnectionInfo enterpriseConnectionInfo,
        ICommonSettingsStorage commonSettings, UserId userId, AuthenticationServiceReporter reporter) =>
        new(enterpriseConnectionInfo.Login!, enterpriseConnectionInfo.Password!, enterpriseConnectionInfo.ServerAddress, userId,
            new Serializer(commonSettings, reporter));

    /// <summary>
    /// The empty but non-null password makes the constructor log in. With no serializer, later
    /// remember and forget calls store nothing.
    /// </summary>
    public static AuthenticationService SuccessDomainEnterprise(string login, UserId userId, Uri enterpriseServerAddress) =>
        new(login, string.Empty, enterpriseServerAddress, userId);

    #region ICurrentUser

    public string LoginName
    {
        get => _loginName;
        private set => SetProperty(ref _loginName, value);
    }

    public string? Password
    {
        get => _password;
        private set => SetProperty(ref _password, value);
    }

    public UserId? UserId { get; }

    #endregion

    public bool IsLoggedIn
    {
        get => _isLoggedIn;
        private set => SetProperty(ref _isLoggedIn, value);
    }

    public Uri? EnterpriseServerAddress
    {
        get => _enterpriseServerAddress;
        private set => SetProperty(ref _enterpriseServerAddress, value);
    }

    /// <summary>
    /// Clears the in-memory credentials and empties the stored Auth section; IsLoggedIn is left
    /// unchanged.
    /// </summary>
    public void ForgetAuthData()
    {
        Password = string.Empty;
        LoginName = string.Empty;
        _serializer?.ResetSection();
    }
    
    public void LoginLocalProfile(string login, string? password, bool rememberAuthData)
    {
        LoginName = login;
        Password = password;
        // When not remembering, the credential is stored with a null password, so only the login
        // persists. A blank login stores nothing, but the login still proceeds.
        if (Credential.TryCreate(login, rememberAuthData ? Password : null, out var credential))
        {
            _serializer?.Serialize(credential);
        }

        LoginInternal();
    }

    public void LoginManualEnterprise(string login, string? password, Uri serverAddress, bool rememberAuthData)
    {
        LoginName = login;
        Password = password;
        EnterpriseServerAddress = serverAddress;
        // Stores the address, the login and optionally the password. This path does not set
        // IsLoggedIn or raise LoggedIn.
        if (EnterpriseConnectionInfo.TryCreate(serverAddress, LoginName, rememberAuthData ? Password : null, out var credential))
        {
            _serializer?.Serialize(credential);
        }
    }

    private void LoginInternal()
    {
        // LoggedIn fires after IsLoggedIn becomes true, so handlers see the new state.
        IsLoggedIn = true;
        LoggedIn?.Invoke(this, EventArgs.Empty);
    }
    
    /// <summary>
    /// Encrypts each field separately and writes the result to the single section "Auth".
    /// Credentials and enterprise connection info share that section, so the most recent save
    /// replaces whatever was stored before.
    /// </summary>
    private class Serializer
    {
        private readonly ICommonSettingsStorage _settingsStorage;
        private readonly AuthenticationServiceReporter _reporter;
        private const string SectionName = "Auth";

        public Serializer(ICommonSettingsStorage commonSettings, AuthenticationServiceReporter reporter)
        {
            _settingsStorage = commonSettings ?? throw new ArgumentNullException(nameof(commonSettings));
            _reporter = reporter ?? throw new ArgumentNullException(nameof(reporter));
        }

        public void ResetSection()
        {
            // Writes null into the section and saves immediately.
            _settingsStorage.Serialize<Credential>(null, SectionName);
            _settingsStorage.Save();
        }

        public void Serialize(Credential credential)
        {
            // An encryption failure has already been reported; it aborts the save and leaves the
            // previously stored value in place.
            if (!TryEncrypt(credential?.Login, out var encryptedLogin))
            {
                return;
            }

            if (!TryEncrypt(credential?.Password, out var encryptedPassword))
            {
                return;
            }

            if (Credential.TryCreate(encryptedLogin, encryptedPassword, out var cryptedCredential))
            {
                _settingsStorage.Serialize(cryptedCredential, SectionName);
                _settingsStorage.Save();
            }
        }

        public void Serialize(EnterpriseConnectionInfo enterpriseConnectionInfo)
        {
            if (!TryEncrypt(enterpriseConnectionInfo?.Login, out var encryptedLogin))
            {
                return;
            }

            if (!TryEncrypt(enterpriseConnectionInfo?.Password, out var encryptedPassword))
            {
                return;
            }

            // The server address is stored as given, without encryption.
            if (EnterpriseConnectionInfo.TryCreate(enterpriseConnectionInfo?.ServerAddress, encryptedLogin, encryptedPassword, out var cryptedCredential))
            {
                _settingsStorage.Serialize(cryptedCredential, SectionName);
                _settingsStorage.Save();
            }
        }

        private bool TryEncrypt(string? value, out string? cryptedValue)
        {
            // Empty input is not an error: it becomes null and the caller continues, so an empty
            // password is saved as absent.
            if (string.IsNullOrEmpty(value))
            {
                cryptedValue = null;
                return true;
            }

            try
            {
                // A new EncryptedStorage is made for each call; any exception is reported and
                // turned into false.
                var service = new EncryptedStorage();
                cryptedValue = service.Encrypt(value);
                return true;
            }
            catch (Exception exc)
            {
                _reporter.EncryptError(exc);
                cryptedValue = null;
                return false;
            }
        }

        private bool TryDecrypt(string? cryptedValue, out string? value)
        {
            if (string.IsNullOrEmpty(cryptedValue))
            {
                value = null;
                return true;
            }

            try
            {
                var service = new EncryptedStorage();
                value = service.Decrypt(cryptedValue);
                return true;
            }
            catch (Exception exc)
            {
                _reporter.DecryptError(exc);
                value = null;
                return false;
            }
        }

        public bool TryDeserialize([NotNullWhen(true)] out Credential? credential)
        {
            // A missing section yields null. The login then stays null, Credential.TryCreate
            // fails, and the method returns false.
            var encrypted = _settingsStorage.Deserialize<Credential>(SectionName, () => null);
            if (TryDecrypt(encrypted?.Login, out var login))
            {
                if (TryDecrypt(encrypted?.Password, out var password))
                {
                    // Example: a decrypted login with no stored password still produces a
                    // credential, with a null password.
                    if (Credential.TryCreate(login, password, out credential))
                    {
                        return true;
                    }
                }
            }

            credential = null;
            return false;
        }

        public bool TryDeserialize([NotNullWhen(true)] out EnterpriseConnectionInfo? enterpriseConnectionInfo)
        {
            var encrypted = _settingsStorage.Deserialize<EnterpriseConnectionInfo>(SectionName, () => null);
            if (TryDecrypt(encrypted?.Login, out var login))
            {
                if (TryDecrypt(encrypted?.Password, out var password))
                {
                    if (EnterpriseConnectionInfo.TryCreate(encrypted?.ServerAddress, login, password, out enterpriseConnectionInfo))
                    {
                        return true;
                    }
                }
            }

            enterpriseConnectionInfo = null;
            return false;
        }
    }

    /// <summary>
    /// Each call builds a temporary serializer over the given storage.
    /// </summary>
    public static bool TryDeserialize(ICommonSettingsStorage commonSettings, AuthenticationServiceReporter reporter, [NotNullWhen(true)] out Credential? credential)
    {
        if (new Serializer(commonSettings, reporter).TryDeserialize(out credential))
        {
            return true;
        }

        credential = null;
        return false;
    }

    public static bool TryDeserialize(ICommonSettingsStorage commonSettings, AuthenticationServiceReporter reporter, [NotNullWhen(true)] out EnterpriseConnectionInfo? enterpriseCredential)
    {
        if (new Serializer(commonSettings, reporter).TryDeserialize(out enterpriseCredential))
        {
            return true;
        }

        enterpriseCredential = null;
        return false;
    }
}
