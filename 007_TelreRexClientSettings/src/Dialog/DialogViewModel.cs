/*
 * Exposes a dialog's outcome as an awaitable task: SetResult supplies a value and Cancel supplies
 * null.
 */
using System.Threading.Tasks;

using Catel.MVVM;

namespace TelreRex.ClientSettings.Dialog
{
	public abstract class DialogViewModel<T> : ViewModelBase where T : class
	{
		/// <summary>
		/// Completes once, so any later call is ignored.
		/// </summary>
		readonly TaskCompletionSource<T> _result = new();

		protected void Cancel()
		{
		    _result.TrySetResult(default(T)!);
		}

		public Task<T> AsyncResult => _result.Task;

		protected void SetResult(T result)
		{
		    _result.TrySetResult(result);
		}
	}
}
