/*
 * Code-behind for the Catel channel report view; it only loads XAML.
 */
using System.Windows;
using Catel.Windows.Controls;

namespace TelreRex.Reports.HeatMaps.Views;

public partial class HeatMapChannelReportView : UserControl
{
    public HeatMapChannelReportView()
    {
        this.InitializeComponent();
    }
}
