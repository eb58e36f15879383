using System;

namespace TelreRex.Client.Models;

public interface IServersManager : IDisposable
{
	/// <summary>
	/// Creates connectors for current servers and begins tracking list changes.
	/// </summary>
	void Start();
}
