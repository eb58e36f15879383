namespace LicenseUpdater.UI
{
	/// <summary>
	/// Адрес найденного сервера и пароль пользователя root, введённый для него.
	/// </summary>
	public class ConnectionInfo
	{
		public ConnectionInfo(string host, ushort port, string name)
		{
			Host = host;
			Port = port;
			Name = name;
		}

		public string Host { get; }

		public ushort Port { get; }

		public string Name { get; }

		public string Password { get; set; } = string.Empty;
	}
}
