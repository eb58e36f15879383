/*
 * Wraps a ParkingGroup model in bindable Name and ID properties. Edits change only these
 * properties, while the request builders read the wrapped model, so SetModelInfo must run first
 * for the requests to carry the edits. HasChanges compares only the name with the model.
 * WasAddedToBase can become true after construction only through MarkAsAddedToBase.
 */
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.CarStorageViewModels;

public class ParkingGroupVM : ViewModelBase
{
    private ParkingGroup Group { get; }

    private bool _wasAddedToBase;
    private string _name;
    private string _id;

    public string Name
    {
        get => _name;
        set => RaisePropertyChanged(ref _name, value);
    }

    public string ID
    {
        get => _id;
        set => RaisePropertyChanged(ref _id, value);
    }

    public ParkingGroupVM()
    {
        WasAddedToBase = false;
        Group = new ParkingGroup();
        // The default name is set on the view model only, not on the new model.
        Name = "Новая зона парковки";
    }

    public ParkingGroupVM(ParkingGroup group)
    {
        WasAddedToBase = false;
        Group = group;

        Name = Group.Name;
        ID = Group.ID;
    }

    public ParkingGroupVM(ParkingGroup model, bool wasAddedToBase)
    {
        WasAddedToBase = wasAddedToBase;
        Group = model;

        // A null model is accepted and leaves Name and ID unset.
        if (Group != null)
        {
            Name = Group.Name;
            ID = Group.ID;
        }
    }

    private bool IsEqual(ParkingGroup comparedGroup)
    {
        return comparedGroup.Name == Name;
    }

    public bool HasChanges()
    {
        return !IsEqual(Group);
    }

    public bool WasAddedToBase
    {
        get => _wasAddedToBase;
        private set => RaisePropertyChanged(ref _wasAddedToBase, value);
    }

    public void MarkAsAddedToBase()
    {
        WasAddedToBase = true;
    }

    public ModifyParkingGroup GetModifyRequest()
    {
        // Returns null while the model has no ID. The request takes Group.Name, so a view-model
        // name of "B" over a model name of "A" still sends "A" unless SetModelInfo ran first.
        if (Group.ID != null)
            return new ModifyParkingGroup { ID = Group.ID, Modify = GetAddParkingGroup() };

        return null;
    }

    public AddParkingGroup GetAddParkingGroup()
    {
        return new AddParkingGroup { Name = Group.Name };
    }

    public void SetModelInfo()
    {
        Group.ID = ID;
        Group.Name = Name;
    }

    public DeleteRequest GetDeleteRequest()
    {
        if (Group.ID != null)
            return new DeleteRequest { ID = Group.ID };

        return null;
    }

    public void UpdateInfo(ParkingGroup newModel)
    {
        // Updates only the view-model properties and leaves the wrapped model as it was.
        ID = newModel.ID;
        Name = newModel.Name;
    }

    public ParkingGroup GetParkingGroup() => Group;
}
