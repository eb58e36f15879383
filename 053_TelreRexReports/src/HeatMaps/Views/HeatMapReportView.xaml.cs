/*
 * Code-behind for the report settings view, which loads its XAML and handles calendar mouse-up.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Catel.Windows.Controls;

namespace TelreRex.Reports.HeatMaps.Views;

public partial class HeatMapReportView : UserControl 
{
    public HeatMapReportView()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// A CalendarItem can keep mouse capture after a click, so the next click elsewhere would be
    /// swallowed; releasing it here avoids that.
    /// </summary>
    private void Calendar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        if (Mouse.Captured is CalendarItem)
            Mouse.Capture(null);
    }
}
