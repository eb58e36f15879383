/*
 * Holds the login name and password, plus a user id that may be null.
 */
namespace TelreRex.Client.SDK;

using Enterprise.Domain.Shared;

public interface ICurrentUser
{
    string LoginName { get; }
    string Password { get; }

    UserId? UserId { get; }
}
