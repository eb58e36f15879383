/*
 * Code-behind for the heat map title; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Reports.HeatMaps.Views;

public partial class HeatMapChannelReportTitle : UserControl
{
    public HeatMapChannelReportTitle()
    {
        this.InitializeComponent();
    }
}
