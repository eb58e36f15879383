/*
 * Code-behind for a Catel user control whose constructor only calls InitializeComponent, which
 * builds the visual tree declared in the matching XAML.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Catel.Services;
using TelreRex.Client.Models;
using TelreRex.Logging;

namespace TelreRex.Client.Views;

/// <summary>
/// Interaction logic for SoundNotificationView.xaml
/// </summary>
public partial class SoundNotificationView : Catel.Windows.Controls.UserControl
{
    public SoundNotificationView()
    {
        InitializeComponent();
    }
}
