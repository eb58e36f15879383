/*
 * Holds a user name and password, both fixed at construction, which the Basic authentication
 * helpers encode.
 */
#nullable disable

namespace TelreRex.Analytics.SDK;

public class ServerUser : IUser
{
    public ServerUser(string userName, string userPassword) {
        UserName = userName;
        UserPassword = userPassword;
    }

    public string UserName { get; }

    public string UserPassword { get; }
}
