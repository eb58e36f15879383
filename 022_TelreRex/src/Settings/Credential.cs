/*
 * Holds a login and password pair, set once at construction.
 */
namespace TelreRex.Settings
{
	public class Credential
	{
		public string Login { get; }

		public string Password { get; }

		public Credential(string login, string password)
		{
			Login = login;
			Password = password;
		}
	}
}
