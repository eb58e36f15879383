/*
 * Holds a login and password pair that XML serialization writes as attributes. Outside derived
 * classes, instances come from TryCreate, the two predefined static credentials or the serializer.
 * TryCreate rejects a null, empty or whitespace login but accepts any password, including null.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace TelreRex.Client.Models;

[DebuggerDisplay("{Login}:{Password}")]
public class Credential
{
    public static readonly Credential Guest = new("guest", "guest");
    public static readonly Credential Root = new("root", "masterkey");

    [XmlAttribute]
    public string? Login
    {
        get;
        set;
    }

    [XmlAttribute]
    public string? Password
    {
        get;
        set;
    }

    protected Credential()
    {
    }

    protected Credential(string? login, string? password)
    {
        Login = login;
        Password = password;
    }

    public static bool TryCreate(string? login, string? password, [NotNullWhen(true)] out Credential? credential)
    {
        if (string.IsNullOrWhiteSpace(login))
        {
            credential = null;
            return false;
        }

        credential = new Credential(login, password);
        return true;
    }
}
