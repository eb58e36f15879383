/*
 * Custom LiveCharts tooltip control. The chart sets Data and SelectionMode through IChartTooltip,
 * and because the control is its own DataContext, the XAML binds directly to Data, whose setter
 * raises PropertyChanged on every assignment.
 */
using System.ComponentModel;
using System.Windows.Controls;
using LiveCharts;
using LiveCharts.Wpf;

namespace TelreRex.Reports.Visitors.Views;

/// <summary>
/// Логика взаимодействия для VisitorsTooltip.xaml
/// </summary>
public partial class VisitorsTooltip : UserControl, IChartTooltip
{
    private TooltipData _data;

    public VisitorsTooltip()
    {
        InitializeComponent();
        DataContext = this;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public TooltipData Data
    {
        get => _data;
        set
        {
            _data = value;
            OnPropertyChanged(nameof(Data));
        }
    }

    public TooltipSelectionMode? SelectionMode { get; set; }

    protected virtual void OnPropertyChanged(string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
