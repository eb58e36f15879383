/*
 * Code-behind for a window that derives from CatelWindow; its content and behaviour are declared
 * in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using TelreRex.Configurator.Views;
using TelreRex.UICommon;

namespace TelreRex.Configurator.Views;

/// <summary>
/// Interaction logic for VideoPlayerWindow.xaml
/// </summary>
public partial class VideoPlayerWindow : CatelWindow
{
    public VideoPlayerWindow()
    {
        InitializeComponent();
    }
}
