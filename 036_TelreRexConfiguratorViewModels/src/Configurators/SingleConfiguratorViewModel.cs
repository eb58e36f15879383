/*
 * Holds one required object of any type for binding through ConfigureObject; passing null throws
 * ArgumentNullException at construction.
 */
using Catel.MVVM;

namespace TelreRex.Configurator.ViewModels.Configurators;

public class SingleConfiguratorViewModel(object configureObject) : ViewModelBase
{
    public object ConfigureObject { get; } = configureObject ?? throw new ArgumentNullException(nameof(configureObject));
}
