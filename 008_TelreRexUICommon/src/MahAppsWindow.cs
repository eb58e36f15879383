/*
 * Hosts a Catel view model inside a MahApps Metro window: a Catel WindowLogic manages the
 * view-model lifetime, and the window is exposed as an IDataWindow. The constructor connects WPF
 * Loaded, Unloaded and data-context changes to the private events behind the explicit IView
 * events. It also forwards the logic's view-model and property notifications with the window as
 * sender. Closing works in both directions: closing the window cancels the view model, and a
 * closing view model closes the window.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Catel.MVVM;
using Catel.MVVM.Providers;
using Catel.MVVM.Views;
using Catel.Windows;
using MahApps.Metro.Controls;

namespace TelreRex.UICommon;

public class MahAppsWindow : MetroWindow, IDataWindow
{
    #region Values

    private readonly WindowLogic _logic;

    #endregion

    #region Constructors

    public MahAppsWindow() : this(null)
    {
    }

    public MahAppsWindow(IViewModel viewModel)
    {
        Closed += OnClosed;
        _logic = new WindowLogic(this, null, viewModel);
        // Re-raised with this window as sender, so subscribers see the view rather than the logic
        // object.
        _logic.ViewModelChanged += (s, e) => ViewModelChanged?.Invoke(this, e);
        _logic.PropertyChanged += (s, e) => PropertyChanged?.Invoke(this, e);

        Loaded += (s, e) => ViewLoaded?.Invoke(this, EventArgs.Empty);
        Unloaded += (s, e) => ViewUnloaded?.Invoke(this, EventArgs.Empty);
        DataContextChangedHelper.AddDataContextChangedHandler(this,
            (s, e) => ViewDataContextChanged?.Invoke(this, new DataContextChangedEventArgs(e.OldValue, e.NewValue)));

        ViewModelChanged += OnViewModelChanged;
        // Calling the handler once directly covers a view model passed to the constructor, which
        // was set before this subscription existed.
        OnViewModelChanged(this, EventArgs.Empty);
    }

    #endregion

    #region IDataWindow

    public IViewModel ViewModel => _logic.ViewModel;

    object IView.DataContext
    {
        get { return DataContext; }
        set { DataContext = value; }
    }

    object IView.Tag
    {
        get { return Tag; }
        set { Tag = value; }
    }

    bool IView.IsEnabled
    {
        set { IsEnabled = value; }
    }

    private event EventHandler<EventArgs> ViewLoaded;
    event EventHandler<EventArgs> IView.Loaded
    {
        add { ViewLoaded += value; }
        remove { ViewLoaded -= value; }
    }

    private event EventHandler<EventArgs> ViewUnloaded;
    event EventHandler<EventArgs> IView.Unloaded
    {
        add { ViewUnloaded += value; }
        remove { ViewUnloaded -= value; }
    }

    private event EventHandler<DataContextChangedEventArgs> ViewDataContextChanged;
    event EventHandler<DataContextChangedEventArgs> IView.DataContextChanged
    {
        add { ViewDataContextChanged += value; }
        remove { ViewDataContextChanged -= value; }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public event EventHandler<EventArgs> ViewModelChanged;

    #endregion

    #region Utilities

    private void OnClosed(object sender, EventArgs e)
    {
        // Unsubscribing here means the cancel below runs only once for this window.
        Closed -= OnClosed;
        var viewModel = _logic?.ViewModel;
        if (viewModel is null)
            return;
        // The cancel task is not awaited; it is handed to TaskWatcher.Watch along with a failure
        // message.
        TaskWatcher.Watch(viewModel.CancelViewModelAsync(), "Closing windowed viewModel failure!");
    }

    private void OnViewModelChanged(object sender, EventArgs e)
    {
        // Only a non-null view model that is not yet closed gets the close hook.
        if (ViewModel is not null && !ViewModel.IsClosed)
            ViewModel.ClosedAsync += ViewModelClosed;
    }

    private Task ViewModelClosed(object sender, ViewModelClosedEventArgs e)
    {
        // Close raises Closed, so OnClosed also runs and calls CancelViewModelAsync on this view
        // model.
        Close();
        return Task.CompletedTask;
    }

    #endregion
}
