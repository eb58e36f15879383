using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// The user to log in with on a given server instead of the current user.
/// </summary>
public interface IAlternativeUsersService
{
	/// <summary>
	/// The user set for the server's marker, or null when there is none.
	/// </summary>
	ICurrentUser GetUser(Marker marker);

	void AddUser(Marker marker, string login, string password);
}
