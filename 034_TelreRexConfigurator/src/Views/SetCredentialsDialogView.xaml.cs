#nullable disable
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Catel.Windows.Controls;

namespace TelreRex.Configurator.Views;

/// <summary>
/// Represents the view of the <see cref="SetCredentialsDialog"/>.
/// </summary>
[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="Partial class; the .Designer file has a dependency for each control")]
public partial class SetCredentialsDialogView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SetCredentialsDialogView"/> class.
    /// </summary>
    public SetCredentialsDialogView()
    {
        // Builds the control tree declared in the XAML; named elements are null until this has
        // run.
        this.InitializeComponent();
    }
}
