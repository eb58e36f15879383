/*
 * Holds checkpoint settings for one server item as a bindable object, raising change notifications
 * for range, weekdays and group through SetProperty. UpdateData applies a server snapshot while
 * UpdatingFromServer is true, then raises OnUpdateGroup with the first group id. UpdateGroup sets
 * Group and narrows Groups to that group's id.
 */
using TelreRex.UICommon;

namespace TelreRex.Client.SDK;

public class PersonCheckpointsSettings : NotifyObject
{
    private TimeRange _range;
    private DaysOfWeek _daysOfWeek;
    private GroupList _group;
    private bool _updating;

    public string ID { get; }    
    
    public IServer Server { get; init; }

    public Marker Marker { get; set; }

    public bool IsDeleted { get; protected set; }

    public TimeRange Range
    {
        get => _range;
        set => this.SetProperty(ref _range, value, nameof(Range));
    }

    public DaysOfWeek DaysOfWeek
    {
        get => _daysOfWeek;
        set => this.SetProperty(ref _daysOfWeek, value, nameof(DaysOfWeek));
    }

    public GroupList Group
    {
        get => _group;
        set => this.SetProperty(ref _group, value, nameof(Group));
    }

    public bool UpdatingFromServer
    {
        get => _updating;
        set => this.SetProperty(ref _updating, value, nameof(UpdatingFromServer));
    }

    public event EventHandler<string> OnUpdateGroup;

    public IReadOnlyList<string> Groups { get; private set; }

    public PersonCheckpointsSettings(string id)
    {
        ID = id;
    }

    public void UpdateData(Marker marker, TimeRange range, DaysOfWeek daysOfWeek, IReadOnlyList<string> groupsIds, bool isDeleted)
    {
        // Set first so handlers of the notifications below can tell the change comes from the
        // server; it is reset at the end.
        UpdatingFromServer = true;
        
        Marker = marker;
        Range = range;
        DaysOfWeek = daysOfWeek;
        Groups = groupsIds;
        
        // Marker has a plain auto setter, so this call is its only change notification.
        OnPropertyChanged("Range");
        OnPropertyChanged("DaysOfWeek");
        OnPropertyChanged("Marker");
        // groupsIds must not be null, since FirstOrDefault throws on null; an empty list passes
        // null to handlers.
        OnUpdateGroup?.Invoke(this, groupsIds.FirstOrDefault());
        // Set after the group event, so handlers still see the previous deletion flag.
        IsDeleted = isDeleted;

        UpdatingFromServer = false;
    }

    public void UpdateGroup(GroupList group)
    {
        Group = group;
        // group must not be null; Groups becomes a one-element array holding its ID.
        Groups = new [] { group.ID };
    }
}
