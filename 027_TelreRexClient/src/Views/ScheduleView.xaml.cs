/*
 * Code-behind for a Catel user control whose constructor does nothing beyond loading the layout
 * declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Catel.Services;
using TelreRex.Client.Controls;

namespace TelreRex.Client.Views;

/// <summary>
/// Interaction logic for ScheduleView.xaml
/// </summary>
public partial class ScheduleView : Catel.Windows.Controls.UserControl
{
    public ScheduleView()
    {
        InitializeComponent();
    }
}
