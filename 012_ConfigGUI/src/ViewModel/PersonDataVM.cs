/*
 * A view model that holds one person's record for editing and writes it back. The constructor that
 * takes a PersonData copies its fields into bindable properties and swaps each group reference for
 * the matching instance from a shared list. GetPersonData then builds a fresh PersonData from the
 * current property values. Photo bytes live on the wrapped Model, while Photo holds the decoded
 * image. The gender flags are kept from both being true. CheckablePersonGroup pairs a group with a
 * checked flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.Common;
using TelreRex.Analytics.SDK;


namespace ConfigGUI.ViewModel;

public class PersonDataVM : ViewModelBase
{
    private PersonData _model;
    private string _surName;
    private string _name;
    private string _patronymic;
    private bool _isMale;
    private bool _isFemale;
    private DateTime? _birthday;
    private ObservableCollection<PersonGroupListVM> _groups;
    private System.Windows.Media.Imaging.BitmapSource _photo;
    private string _id;
    private DateTime _addedDate;
    private string _information;
    private bool _isDeleted;
    private bool _hasMigrationFailed;
    public PersonData GetPersonData()
    {

        // A null Birthday is written as DateTime.MinValue, and the gender becomes Unknown when
        // both flags are false. The photo bytes come from Model, so a person built with the
        // parameterless constructor gets a null Photo.
        return new PersonData
        {
            FirstName = Name,
            LastName = SurName,
            Information = Information,
            MiddleName = Patronymic,
            Birthdate = Birthday ?? DateTime.MinValue,
            Gender = IsMale ?  Gender.Male: IsFemale ? Gender.Female : Gender.Unknown,
            Groups = Groups.Select(x=>x.GetGroupList()).ToList(),
            Photo = PhotoData,
            PersonID = ID,
            IsDeleted = IsDeleted,
            AddedAt = AddedDate
        };
    }
    public PersonDataVM()
    {
        Groups = new ObservableCollection<PersonGroupListVM>();
        // Model stays null here, so SetPhoto and SetPhotoData keep no bytes until a Model is
        // assigned.
        Birthday = DefaultBirthdate;
    }


    public PersonDataVM(PersonData model, ObservableCollection<PersonGroupListVM> allAvailableGroups, bool withPhoto = true)
    {
        SetPropertiesOnVMCreation(model, withPhoto);
        // Each model group is matched to a shared instance by ID, and IDs with no match are
        // dropped. Example: model groups 1, 2 and 7 with shared groups 1 and 2 give two entries.
        Groups = new ObservableCollection<PersonGroupListVM>(model.Groups.Select(x => allAvailableGroups.FirstOrDefault(y=> y.Id == x.ID)).Where(x => x != null));
    }
    private void SetPropertiesOnVMCreation(PersonData model, bool needPhoto)
    {

        Model = model;

        Name = Model.FirstName;
        SurName = Model.LastName;
        Information = Model.Information;
        Patronymic = Model.MiddleName;
        IsDeleted = Model.IsDeleted;
        IsMale = Model.Gender == Gender.Male;
        IsFemale = Model.Gender == Gender.Female;
        // This reverses the MinValue mapping in GetPersonData, so an unset birthdate shows as
        // empty rather than year 1.
        Birthday = Model.Birthdate == DateTime.MinValue ? null: Model.Birthdate;
        
        // With withPhoto false, Photo stays null, but PhotoData still reads Model.Photo, so the
        // bytes still reach GetPersonData.
        if(needPhoto)
            SetPhoto(Model.Photo);

        ID = Model.PersonID;
        AddedDate = Model.AddedAt;
        
    }


    public string ID
    {
        get => _id;
        set => RaisePropertyChanged(ref _id, value);
    }



    public PersonData Model
    {
        get => _model;
        set => RaisePropertyChanged(ref _model, value);
    }

    public bool HasMigrationFailed
    {
        get => _hasMigrationFailed;
        set => RaisePropertyChanged(ref _hasMigrationFailed, value);
    }

    public string SurName
    {
        get => _surName;
        set => RaisePropertyChanged(ref _surName, value);
    }

    public string Name
    {
        get => _name;
        set => RaisePropertyChanged(ref _name, value);
    }

    public string Patronymic
    {
        get => _patronymic;
        set => RaisePropertyChanged(ref _patronymic, value);
    }

    public bool IsMale
    {
        get => _isMale;
        set => RaisePropertyChanged(ref _isMale, value);
    }

    public bool IsFemale
    {
        get => _isFemale;
        set => RaisePropertyChanged(ref _isFemale, value);
    }

    

    public DateTime? Birthday
    {
        get => _birthday;
        set => RaisePropertyChanged(ref _birthday, value);
    }
    
    

    /// <summary>
    ///  Дата добавления
    /// </summary>
    public DateTime AddedDate
    {
        get => _addedDate;
        set => RaisePropertyChanged(ref _addedDate, value);
    }

    public string Information
    {
        get => _information;
        set => RaisePropertyChanged(ref _information, value);
    }
    public ObservableCollection<PersonGroupListVM> Groups
    {
        get => _groups;
        set => RaisePropertyChanged(ref _groups, value);
    }

    public System.Windows.Media.Imaging.BitmapSource Photo
    {
        get => _photo;
        private set => RaisePropertyChanged(ref _photo, value);
    }

    /// <summary>
    /// This reads the bytes from Model rather than from the decoded Photo, so it reflects the
    /// latest SetPhoto or SetPhotoData call.
    /// </summary>
    public byte[] PhotoData => Model?.Photo;

    public bool IsDeleted
    {
        get => _isDeleted;
        set => RaisePropertyChanged(ref _isDeleted, value);
    }

    

    public void SetPhoto(byte[] imageBytes)
    {
        if(Model != null)
            Model.Photo = imageBytes;
        
        // The bytes are decoded with the value 320 passed to the converter. Null bytes clear the
        // displayed image.
        Photo = imageBytes != null ? BytesToImageConverter.ConvertToImage(imageBytes, 320) : null;

    }

    /// <summary>
    /// Unlike SetPhoto, this leaves the displayed Photo unchanged.
    /// </summary>
    public void SetPhotoData(byte[] imageBytes)
    {
        if (Model != null) 
            Model.Photo = imageBytes;
    }

    public override void Dispose()
    {
        base.Dispose();

        // The groups come from allAvailableGroups and are shared, so they are not disposed here;
        // only this person's collection of them is cleared.
        Groups.Clear();
    }

    public PersonDataVM Copy(ObservableCollection<PersonGroupListVM> allAvailableGroups)
    {
        // The copy is rebuilt from Model and shares the same Model object. Property edits that are
        // not yet in Model, such as Name, are not carried over, and a later SetPhoto on either
        // object changes the photo bytes both of them see.
        return new PersonDataVM(Model, allAvailableGroups);
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // Setting one flag to true clears the other. Setting a flag to false leaves the other
        // alone, so both can be false. The nested false assignment raises a notification that
        // stops, because its flag is now false.
        if (propertyName == nameof(IsFemale))
        {
            if (IsFemale) IsMale = false;
        }
        else if (propertyName == nameof(IsMale))
        {
            if (IsMale) IsFemale = false;
        }
    }

    public static DateTime DefaultBirthdate { get; } = new DateTime(2000, 1, 1);
}
/// <summary>
/// The wrapped group is set once in the constructor. Only IsChecked changes afterwards.
/// </summary>
public class CheckablePersonGroup : ViewModelBase
{
    private PersonGroupListVM _personGroup;
    private bool _isChecked;

    public PersonGroupListVM PersonGroup
    {
        get => _personGroup;
        private set => RaisePropertyChanged(ref _personGroup, value);
    }

    public bool IsChecked
    {
        get => _isChecked;
        set => RaisePropertyChanged(ref _isChecked, value);
    }

    public CheckablePersonGroup(PersonGroupListVM personGroupListVm)
    {
        PersonGroup = personGroupListVm;
    }
}
