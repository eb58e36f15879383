// Stands in for Catel's Catel.MVVM.Providers.WindowLogic: keeps the view model of a window. The view
// model given, or one set later as data context, becomes the window's view model, and is initialized
// when the window loads.
using System;
using System.ComponentModel;
using Catel.MVVM.Views;

namespace Catel.MVVM.Providers;

public class WindowLogic
{
    private readonly IView _view;

    public WindowLogic(IView view, Type viewModelType = null, IViewModel viewModel = null)
    {
        _view = view;
        if (viewModel != null)
        {
            _view.DataContext = viewModel;
            ViewModel = viewModel;
        }

        _view.DataContextChanged += (_, e) =>
        {
            if (e.NewContext is IViewModel newViewModel && newViewModel != ViewModel)
            {
                ViewModel = newViewModel;
                ViewModelChanged?.Invoke(this, EventArgs.Empty);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ViewModel)));
            }
        };
        _view.Loaded += async (_, _) =>
        {
            if (ViewModel is { IsInitialized: false, IsClosed: false })
            {
                await ViewModel.InitializeViewModelAsync();
            }
        };
    }

    public IViewModel ViewModel { get; private set; }

    public event EventHandler<EventArgs> ViewModelChanged;

    public event PropertyChangedEventHandler PropertyChanged;
}
