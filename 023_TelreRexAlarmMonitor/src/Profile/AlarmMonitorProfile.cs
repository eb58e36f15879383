/*
 * Defines a saved alarm layout for the data contract serializer: an ID, a display name, a list of
 * device settings, a cell grid and a flag for the events window. The private fields are the
 * serialized members. The constructor gives new profiles their defaults, and OnDeserialized
 * applies the same defaults to fields missing from stored data. Writable properties route their
 * changes through the inherited SetProperty.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.AlarmMonitor.Profile;

/// <summary>
/// An empty namespace writes the elements without an XML namespace.
/// </summary>
[DataContract(Namespace = "")]
[Enterprise]
public class AlarmMonitorProfile : NotifyObject
{
    /// <summary>
    /// The explicit names fix the stored element names independently of the field names.
    /// </summary>
    [DataMember(Name = "ProfileID")]
    private string _profileID;

    [DataMember(Name = "Channels")]
    private ObservableCollection<AlarmMonitorDeviceSettings> _channels;

    [DataMember(Name = "CellGrid")]
    private CellGrid _cellGrid;

    [DataMember(Name = "Name")]
    private string _name;

    [DataMember(Name = "IsShowEvents")]
    private bool _isShowEvents;

    /// <summary>
    /// ID
    /// </summary>
    public string ProfileID => _profileID;

    /// <summary>
    /// 报警配置里面的设备
    /// </summary>
    public ObservableCollection<AlarmMonitorDeviceSettings> Channels => _channels;

    /// <summary>
    /// 视图模版布局
    /// </summary>
    public CellGrid CellGrid
    {
        get
        {
            return _cellGrid;
        }
        set
        {
            SetProperty(ref _cellGrid, value, nameof(CellGrid));
        }
    }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            SetProperty(ref _name, value, nameof(Name));
        }
    }

    /// <summary>
    /// 显示事件窗口
    /// </summary>
    public bool IsShowEvents
    {
        get
        {
            return _isShowEvents;
        }
        set
        {
            SetProperty(ref _isShowEvents, value, nameof(IsShowEvents));
        }
    }

    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="name">名称</param>
    /// <exception cref="ArgumentException"></exception>
    public AlarmMonitorProfile(string name)
    {
        // Null, empty and whitespace-only names are rejected.
        if (string.IsNullOrWhiteSpace(name))
        {
            throw new ArgumentException("name");
        }

        this.Name = name;
        // Each new profile gets a freshly generated GUID string.
        this._profileID = Guid.NewGuid().ToString();
        this._channels = new ObservableCollection<AlarmMonitorDeviceSettings>();
        this._cellGrid = GetDefaultGrid();
    }

    /// <summary>
    /// The serializer does not run the constructor, so members absent from the stored data are null
    /// here. A loaded profile can end up with an empty name even though the constructor rejects
    /// one. IsShowEvents stays false when absent.
    /// </summary>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        if (this._name == null)
        {
            this._name = string.Empty;
        }

        if (this._profileID == null)
        {
            // A stored profile without an ID gets a new one on every load until it is saved.
            this._profileID = Guid.NewGuid().ToString();
        }

        if (this._channels == null)
        {
            this._channels = new ObservableCollection<AlarmMonitorDeviceSettings>();
        }

        if (this._cellGrid == null)
        {
            this._cellGrid = GetDefaultGrid();
        }
    }

    /// <summary>
    /// The constructor and the load path share one default grid, so both produce the same 3, 3
    /// layout.
    /// </summary>
    private static CellGrid GetDefaultGrid()
    {
        return new CellGrid(3, 3);
    }
}
