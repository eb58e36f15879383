/*
 * Base for modal editors. Apply takes the parameter from GetParameter, hands it to the subclass's
 * ModifyCoreAsync and, on success, closes the wait with the result. Failures never escape: they
 * become text in the bindable Error property, and the editor stays open so the user can retry.
 */
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.EventFeed.ViewModels
{
    public abstract class EditorViewModel<TModifyParameter, TResult> : WaitableViewModel<TResult>
    {
        public static readonly PropertyData ErrorProperty = RegisterProperty<EditorViewModel<TResult, TModifyParameter>, string>(x => x.Error);

		protected abstract TModifyParameter GetParameter();
        protected abstract Task<TResult> ModifyCoreAsync(TModifyParameter parameter, CancellationToken cancellationToken);

		public string Error
        {
            get { return GetValue<string>(ErrorProperty); }
            private set { SetValue(ErrorProperty, value); }
        }

        public Command CloseCommand { get; }
        public Command ApplyCommand { get; }

		protected bool IsChanged { get; private set; }

		protected EditorViewModel()
		{
			CloseCommand = new Command(Close);
			// Apply runs through TaskWatcher with no cancellation token. Its can-execute check is
			// the same CanApply that ApplyChangesAsync checks again.
			ApplyCommand = new Command(() => TaskWatcher.Watch(ApplyChangesAsync(CancellationToken.None), "Change failed"), CanApply);

			IsChanged = false;
		}

		protected virtual bool CanApply() => true;

		protected virtual void Close() => CloseWait(default);

		private Task ApplyChangesAsync(CancellationToken cancellationToken)
        {
            // If the command runs while nothing may be applied, the editor just closes with the
            // default result instead of sending anything.
            if (!CanApply())
            {
                Close();
                return Task.CompletedTask;
            }

            return ModifyNumberAsync(cancellationToken);
        }

        private async Task ModifyNumberAsync(CancellationToken cancellationToken)
        {
            ClearError();

            try
            {
                TModifyParameter editResult = GetParameter();
                TResult addResult = await ModifyCoreAsync(editResult, cancellationToken)
                    .ConfigureAwait(true);

                CloseWait(addResult);
            }
            catch (AnalyticsException ex)
            {
                ReportError(ex.Message);
            }
            catch (Exception ex)
            {
                ReportError($"Произошла непредвиденная ошибка: {ex.Message}");
            }
        }

		/// <summary>
		/// The flag only ever turns on; nothing here resets it once a change has been recorded.
		/// </summary>
		protected void SetChanged() => IsChanged = true;

		protected void ReportError(string errorMessage)
        {
            Error = errorMessage;
        }

        protected void ClearError()
        {
            Error = string.Empty;
        }
    }
}
