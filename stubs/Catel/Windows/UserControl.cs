// Stands in for Catel's Catel.Windows.Controls.UserControl: a user control whose data context is its
// view model, initialized when the control loads.
using System.Windows;
using Catel.MVVM;

namespace Catel.Windows.Controls;

public class UserControl : System.Windows.Controls.UserControl
{
    public UserControl()
    {
        Loaded += OnLoaded;
    }

    public static bool DefaultSkipSearchingForInfoBarMessageControlValue { get; set; }

    public static bool DefaultCreateWarningAndErrorValidatorForViewModelValue { get; set; } = true;

    public static bool DefaultSupportParentViewModelContainersValue { get; set; } = true;

    public IViewModel ViewModel => DataContext as IViewModel;

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (ViewModel is { IsInitialized: false, IsClosed: false } viewModel)
        {
            await viewModel.InitializeViewModelAsync();
        }
    }
}
