/*
 * Holds a login and password pair with value equality, so two instances holding the same strings
 * count as equal.
 */
namespace TelreRex.Configurator.SDK.Models;

public class Credential : IEquatable<Credential?>
{
    public string Login { get; }
    public string Password { get; }

    public Credential(string login, string password)
    {
        Login = login;
        Password = password;
    }

    public bool Equals(Credential? other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;

        // Both fields compare case-sensitively, so a login that differs only in letter case makes
        // the credentials unequal.
        return Login == other.Login
               && Password == other.Password;
    }

    public override bool Equals(object? obj) => Equals(obj as Credential);

    public override int GetHashCode() => HashCode.Combine(Login, Password);
}
