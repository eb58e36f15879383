// Stands in for Catel's Catel.MVVM.Views.DataContextChangedEventArgs.
using System;

namespace Catel.MVVM.Views;

public class DataContextChangedEventArgs : EventArgs
{
    public DataContextChangedEventArgs(object oldContext, object newContext)
    {
        OldContext = oldContext;
        NewContext = newContext;
    }

    public object OldContext { get; }

    public object NewContext { get; }
}
