/*
 * Keeps the serialized GroupID and the selected PersonGroup in step. The constructor and SetGroup
 * set the ID, then look up the matching group in AvailableGroups. When a PersonGroup change
 * notification reaches OnPropertyChanged, its Id is copied back to GroupID. If no group matches,
 * PersonGroup is null and GroupID keeps the given value.
 */
using System.Linq;
using Newtonsoft.Json;
using ConfigGUI.ViewModel;

namespace ConfigGUI.Model;

public abstract class GroupRecognitionBaseSettings : RecognitionSetting
{
    private PersonGroupListVM _personGroup;

    [JsonIgnore]
    public AvailablePersonGroupsVM AvailableGroups { get; } = new AvailablePersonGroupsVM();

    protected GroupRecognitionBaseSettings()
    {
    }

    protected GroupRecognitionBaseSettings(string groupID)
    {
        this.GroupID = groupID;
        this.PersonGroup = this.AvailableGroups?.FirstOrDefault(x => x.Id == groupID);
    }

    [JsonIgnore]
    public PersonGroupListVM PersonGroup
    {
        get => this._personGroup;
        set => this.RaisePropertyChanged(ref this._personGroup, value, "PersonGroup");
    }

    [JsonProperty]
    public string GroupID
    {
        get;
        private set;
    }

    public void SetGroup(string groupID)
    {
        this.GroupID = groupID;
        this.PersonGroup = this.AvailableGroups?.FirstOrDefault(x => x.Id == groupID);
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (!(propertyName == "PersonGroup"))
            return;

        // A null selection leaves GroupID unchanged, and a group with a null Id stores an empty
        // string.
        if (PersonGroup != null)
            this.GroupID = this.PersonGroup.Id ?? "";
    }
}
