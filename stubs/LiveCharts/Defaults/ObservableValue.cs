// Stand-in for LiveCharts (not served here): a chart value that notifies its changes.
using System.ComponentModel;

namespace LiveCharts.Defaults;

public class ObservableValue : INotifyPropertyChanged
{
    private double _value;

    public ObservableValue()
    {
    }

    public ObservableValue(double value)
    {
        _value = value;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public double Value
    {
        get => _value;
        set
        {
            _value = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
        }
    }
}
