using System.Threading.Tasks;
using Catel.MVVM;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A dialog's view model that its shower awaits: Completion ends with the result that
    /// CloseWait hands over (the default one when the dialog is cancelled).
    /// </summary>
    public abstract class WaitableViewModel<TResult> : ViewModelBase
    {
        private readonly TaskCompletionSource<TResult> _completion = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public Task<TResult> Completion => _completion.Task;

        /// <summary>
        /// Only the first call sets the result; later ones are ignored.
        /// </summary>
        public void CloseWait(TResult result)
        {
            _completion.TrySetResult(result);
        }

        /// <summary>
        /// Closes the dialog without a result.
        /// </summary>
        protected void Cancel() => CloseWait(default!);
    }
}
