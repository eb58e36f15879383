using System;

namespace LicenseUpdater.UI
{
	/// <summary>
	/// Команда без типа параметра: параметр передаётся делегатам как object.
	/// </summary>
	public class RelayCommand : RelayCommand<object>
	{
		public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
			: base(execute, canExecute)
		{
		}
	}
}
