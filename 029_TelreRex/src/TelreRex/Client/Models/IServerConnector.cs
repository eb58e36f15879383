using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public interface IServerConnector : IDisposable
{
	IServer Server { get; }
	/// <summary>
	/// Starts the retry loop; extra calls while it runs do nothing.
	/// </summary>
	void StartConnecting();
}
