using TelreRex.Configurator.ViewModels;
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using TelreRex.UICommon;

namespace TelreRex.Configurator.Views;

public partial class MainWindow : CatelWindow
{
    /// <summary>
    /// All behaviour of the window is declared in XAML.
    /// </summary>
    public MainWindow()
    {
        // Loads the XAML layout of the window.
        InitializeComponent();
    }
}
