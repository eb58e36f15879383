/*
 * Defines a Catel view model that carries no properties, state or behaviour.
 */
using Catel.MVVM;

namespace TelreRex.Configurator.ViewModels.Configurators;

public class EmptyConfiguratorViewModel : ViewModelBase
{
}
