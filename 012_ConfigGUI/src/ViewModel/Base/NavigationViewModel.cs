using System.Windows.Input;
using Config.GUI.Helpers.Wpf;

namespace ConfigGUI.ViewModel.Base;

/// <summary>
/// A page: BackCommand calls Back, which each page overrides
/// to navigate to the page before it.
/// </summary>
public abstract class NavigationViewModel<TView, TModel> : ViewModelFullBase<TView, TModel>
    where TView : System.Windows.FrameworkElement
{
    protected NavigationViewModel()
    {
        BackCommand = new CommandHandler(Back);
    }

    public ICommand BackCommand { get; }

    /// <summary>
    /// Leaving the page ends this view model; the pages navigate on after calling it.
    /// </summary>
    protected virtual void Back() => Dispose();
}
