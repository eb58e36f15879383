using System.Runtime.Serialization;

namespace TelreRex.Client.SDK;

/// <summary>
/// A condition (rule) of an analytics server that a widget follows, kept by its ID and server; the
/// name, description and deleted flag are a snapshot refreshed by UpdateName.
/// </summary>
[DataContract(Namespace = "")]
public class TrackedAnalyticsCondition : NotifyObject, ICloneable
{
    [DataMember(Name = "ID")]
    private string _id;

    [DataMember(Name = "ServerMarker")]
    private Marker _serverMarker;

    [DataMember(Name = "Name")]
    private string _name;

    [DataMember(Name = "Description")]
    private string _description;

    [DataMember(Name = "IsDeleted")]
    private bool _isDeleted;

    public TrackedAnalyticsCondition(string name, string description, string id, Marker serverMarker, bool isDeleted)
    {
        _id = id ?? throw new ArgumentNullException(nameof(id));
        _serverMarker = serverMarker;
        _name = name;
        _description = description;
        _isDeleted = isDeleted;
    }

    public string ID => _id;

    public Marker ServerMarker => _serverMarker;

    public string Name
    {
        get => _name;
        private set => SetProperty(ref _name, value);
    }

    public string Description
    {
        get => _description;
        private set => SetProperty(ref _description, value);
    }

    public bool IsDeleted
    {
        get => _isDeleted;
        private set => SetProperty(ref _isDeleted, value);
    }

    public void UpdateName(string name, string description, bool isDeleted)
    {
        Name = name;
        Description = description;
        IsDeleted = isDeleted;
    }

    public object Clone() => new TrackedAnalyticsCondition(Name, Description, ID, ServerMarker, IsDeleted);
}
