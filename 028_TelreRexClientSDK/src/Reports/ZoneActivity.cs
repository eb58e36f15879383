/*
 * Describes one zone's active and non-active values, with a display title and a checkable flag
 * that both raise change notifications.
 */
namespace TelreRex.Client.SDK.Reports;

public class ZoneActivity : NotifyObject
{
    private string _title;

    private bool _isChecked;

    public ZoneActivity(int id, double active, double nonActive)
    {
        Id = id;
        Active = active;
        NonActive = nonActive;
        // Ids start at 0 while the title numbers count from 1, so id 0 gets the title numbered 1.
        // Every zone starts checked.
        Title = $"Зона {Id + 1}";
        IsChecked = true;
    }

    public int Id { get; }

    public double Active { get; }

    public double NonActive { get; }

    public string Title
    {
        get => _title;
        private set => SetProperty(ref _title, value);
    }

    public bool IsChecked
    {
        get => _isChecked;
        set => SetProperty(ref _isChecked, value);
    }
}
