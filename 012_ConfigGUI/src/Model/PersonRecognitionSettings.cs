/*
 * Keeps the serialized PersonID and the selected Person in step, using the same pattern as the
 * group settings. The constructor and SetPerson set the ID, then look up the matching person in
 * AvailablePersons. A Person change notification copies its ID back to PersonID. The parameterless
 * constructor also sets up a sorted, filtered view of the available persons for display.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Newtonsoft.Json;
using ConfigGUI.ViewModel;

namespace ConfigGUI.Model;

public class PersonRecognitionSettings : RecognitionSetting
{
    private PersonDataVM _person;

    [JsonIgnore]
    public override string Description { get; set; } = "Персона";

    [JsonIgnore]
    public AvailablePersonsVM AvailablePersons { get; } = new AvailablePersonsVM();

    public PersonRecognitionSettings()
    {
        // WPF's default view is shared by everything bound directly to this collection, so the
        // filter and sort below apply to all of those bindings.
        AvailablePersonsView = (CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(AvailablePersons);
        AvailablePersonsView.Filter = FilterDeleted;
        // Sorts by SurName, then Name, then Patronymic; the order of these adds sets their
        // priority.
        AvailablePersonsView.SortDescriptions.Add(new SortDescription("SurName", ListSortDirection.Ascending));
        AvailablePersonsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        AvailablePersonsView.SortDescriptions.Add(new SortDescription("Patronymic", ListSortDirection.Ascending));

    }
    /// <summary>
    /// Hides deleted persons and also any item that is not a PersonDataVM.
    /// </summary>
    private static bool FilterDeleted(object obj)
    {
        return obj is PersonDataVM personDataVm && !personDataVm.IsDeleted;
    }

    public PersonRecognitionSettings(string personID)
    {
        this.PersonID = personID;
        this.Person = this.AvailablePersons?.FirstOrDefault(x => x.ID == personID);
    }

    /// <summary>
    /// Assigned only by the parameterless constructor, because the property is get-only.
    /// </summary>
    [JsonIgnore]
    public CollectionView AvailablePersonsView { get; }

    [JsonIgnore]
    public PersonDataVM Person
    {
        get => this._person;
        set => this.RaisePropertyChanged(ref this._person, value, "Person");
    }

    [JsonProperty]
    public string PersonID
    {
        get;
        private set;
    }

    public void SetPerson(string personID)
    {
        this.PersonID = personID;
        this.Person = this.AvailablePersons?.FirstOrDefault(x => x.ID == personID);
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (!(propertyName == "Person"))
            return;

        // A null selection leaves PersonID unchanged.
        if (Person != null)
            this.PersonID = this.Person.ID;
    }
}
