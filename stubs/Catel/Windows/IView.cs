// Stands in for Catel's Catel.MVVM.Views.IView: what the view logic needs of a view.
using System;
using System.ComponentModel;

namespace Catel.MVVM.Views;

public interface IView : INotifyPropertyChanged
{
    event EventHandler<EventArgs> Loaded;

    event EventHandler<EventArgs> Unloaded;

    event EventHandler<DataContextChangedEventArgs> DataContextChanged;

    event EventHandler<EventArgs> ViewModelChanged;

    IViewModel ViewModel { get; }

    object DataContext { get; set; }

    object Tag { get; set; }

    bool IsEnabled { set; }
}
