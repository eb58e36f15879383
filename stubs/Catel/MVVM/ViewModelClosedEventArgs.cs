// Stands in for Catel's Catel.MVVM.ViewModelClosedEventArgs.
using System;

namespace Catel.MVVM;

public class ViewModelClosedEventArgs : EventArgs
{
    public ViewModelClosedEventArgs(bool? result) => Result = result;

    public bool? Result { get; }
}
