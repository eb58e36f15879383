/*
 * Base for dialog view models whose CloseCommand raises CloseViewModel; derived classes can change
 * that by overriding Close.
 */
using System;
using Catel.MVVM;

namespace TelreRex.EventFeed.ViewModels
{
    public abstract class HeaderedDialogViewModel: ViewModelBase
    {
        public event EventHandler CloseViewModel;
        public Command CloseCommand { get; }

        protected HeaderedDialogViewModel()
        {
            CloseCommand = new Command(Close);
        }

        protected virtual void Close() => CloseViewModel?.Invoke(this, EventArgs.Empty);
    }
}
