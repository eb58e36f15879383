/*
 * Code-behind for a Catel user control with no logic of its own; all of its content is declared in
 * XAML, and the constructor loads it through InitializeComponent.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Catel.Windows.Controls;
using Path = System.IO.Path;

namespace TelreRex.Configurator.Views;

/// <summary>
/// Представляет View диалога Да - Нет
/// </summary>
[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="This is wpf view")]
public partial class YesNoDialogView : Catel.Windows.Controls.UserControl
{
    public YesNoDialogView()
    {
        InitializeComponent();
    }
}
