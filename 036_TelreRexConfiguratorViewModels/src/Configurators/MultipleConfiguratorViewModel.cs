/*
 * Exposes a required ModelsList through the read-only ConfigureObjects property, so a view can
 * bind to several objects at once; passing null throws ArgumentNullException at construction.
 */
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models;

namespace TelreRex.Configurator.ViewModels.Configurators;

public class MultipleConfiguratorViewModel(ModelsList configureObjects) : ViewModelBase
{
    public ModelsList ConfigureObjects { get; } = configureObjects ?? throw new ArgumentNullException(nameof(configureObjects));
}
