using System;

namespace LicenseUpdater.UI
{
	/// <summary>
	/// Лицензия выписана для другого сервера.
	/// </summary>
	public class IncompatibleServerException : Exception
	{
	}
}
