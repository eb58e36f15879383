#nullable disable
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Catel.Windows.Controls;

namespace TelreRex.Configurator.Views;

/// <summary>
/// Represents the view of the <see cref="SetPasswordDialog"/>.
/// </summary>
[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="Partial class; the .Designer file has a dependency for each control")]
public partial class SetPasswordDialogView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SetPasswordDialogView"/> class.
    /// </summary>
    public SetPasswordDialogView()
    {
        // Loads the XAML layout; named elements cannot be used before this call.
        this.InitializeComponent();
    }
}
