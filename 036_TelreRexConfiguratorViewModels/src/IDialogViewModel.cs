/*
 * A Catel view model for dialogs that is given a write-only close callback taking an object.
 */
using Catel.MVVM;
using System;

namespace TelreRex.Configurator.ViewModels;

public interface IDialogViewModel : IViewModel
{
    Action<object> CloseDialog { set; }
}
