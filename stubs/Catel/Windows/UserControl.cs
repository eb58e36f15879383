// Stands in for Catel's Catel.Windows.Controls.UserControl: a user control whose data context is its
// view model, initialized when the control loads. As in Catel, a control whose view model is found by
// the naming convention (namespace "Views" becoming "ViewModels", the "View", "Control" or "Window"
// suffix becoming "ViewModel", in any loaded assembly) makes that view model when its data context is
// not one already, and closes it when it unloads, the control taking its inherited data context again.
using System.Linq;
using System.Windows;
using Catel.IoC;
using Catel.MVVM;

namespace Catel.Windows.Controls;

public class UserControl : System.Windows.Controls.UserControl
{
    private IViewModel _createdViewModel;

    public UserControl()
    {
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    public static bool DefaultSkipSearchingForInfoBarMessageControlValue { get; set; }

    public static bool DefaultCreateWarningAndErrorValidatorForViewModelValue { get; set; } = true;

    public static bool DefaultSupportParentViewModelContainersValue { get; set; } = true;

    public IViewModel ViewModel => DataContext as IViewModel;

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (ResolveViewModelType() is { } viewModelType && !viewModelType.IsInstanceOfType(DataContext))
        {
            var factory = (IViewModelFactory)ServiceLocator.Default.ResolveType(typeof(IViewModelFactory));
            DataContext = _createdViewModel = factory.CreateViewModel(viewModelType, DataContext);
        }

        if (ViewModel is { IsInitialized: false, IsClosed: false } viewModel)
        {
            await viewModel.InitializeViewModelAsync();
        }
    }

    private async void OnUnloaded(object sender, RoutedEventArgs e)
    {
        if (_createdViewModel is { } viewModel)
        {
            _createdViewModel = null;
            ClearValue(DataContextProperty);
            await viewModel.CloseViewModelAsync(null);
        }
    }

    private System.Type ResolveViewModelType()
    {
        var type = GetType();
        var name = type.Name;
        foreach (var suffix in new[] { "View", "Control", "Window" })
        {
            if (name.EndsWith(suffix, System.StringComparison.Ordinal))
            {
                name = name[..^suffix.Length];
                break;
            }
        }

        // As in Catel, the view model may stand in another assembly, and under the view assembly's
        // name: TelreRex.Configurator's Views.Sub.XView finds TelreRex.Configurator.ViewModels.XViewModel.
        var candidates = new[]
        {
            $"{type.Namespace?.Replace("Views", "ViewModels")}.{name}ViewModel",
            $"{type.Assembly.GetName().Name}.ViewModels.{name}ViewModel",
        };
        return candidates.SelectMany(candidate => System.AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .Select(a => a.GetType(candidate)))
            .FirstOrDefault(candidate => typeof(IViewModel).IsAssignableFrom(candidate));
    }
}
