/*
 * Backs a dialog that edits an existing person or creates a new one, working on the copy produced
 * from the passed-in person rather than on that person itself. Both constructors do the same
 * things. They build a name-sorted view over the available groups and give the editable person a
 * Groups list made of those same group objects. They then check the matching groups and hook
 * change events so that later edits set IsChanged. The commands toggle group membership and load a
 * photo, and Dispose unhooks the events.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using TelreRex.Analytics.SDK;
using ConfigGUI.ViewModel.Base;
using RendaTra;

namespace ConfigGUI.ViewModel;

public class AddPersonVM : ViewModelBase
{
	public PersonDataVM EditablePersonVM { get; }

	private ObservableCollection<PersonGroupListVM> AvailableGroups { get; }

	/// <summary>
	/// Default view over AvailableGroups, sorted by Name ascending; the sort changes only what the
	/// view shows, not the order of AvailableGroups.
	/// </summary>
	public CollectionView AvailableGroupsView { get; }

	private PersonDataVM CachePerson { get; }

	private bool _isChanged;
	/// <summary>
	/// Set by any tracked person property change or group add/remove after construction; both
	/// constructors reset it to false.
	/// </summary>
	public bool IsChanged { get => _isChanged; set => this.RaisePropertyChanged(ref _isChanged, value, nameof(IsChanged)); }

	private bool _isEdit;
	public bool IsEdit { get => _isEdit; private set => this.RaisePropertyChanged(ref _isEdit, value, nameof(IsEdit)); }

	private bool _isCanEditPhoto;
	public bool IsCanEditPhoto { get => _isCanEditPhoto; private set => this.RaisePropertyChanged(ref _isCanEditPhoto, value, nameof(IsCanEditPhoto)); }

	public ICommand AddPhotoCommand { get; }

	public ICommand AddGroupCommand { get; }

	public AddPersonVM(PersonDataVM person, IReadOnlyList<PersonGroupListVM> groups, bool isCanEditPhoto = false)
	{
		CachePerson = person;
		AvailableGroups = new ObservableCollection<PersonGroupListVM>(groups);

		AvailableGroupsView = (CollectionView)CollectionViewSource.GetDefaultView(AvailableGroups);
		AvailableGroupsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

		EditablePersonVM = CachePerson.Copy(AvailableGroups);
		// Rebuild Groups from the caller's group objects, matched by Id, so membership refers to
		// the same instances that AvailableGroups and the view hold; copied groups whose Id is not
		// in groups are dropped.
		ObservableCollection<PersonGroupListVM> groupList = new ObservableCollection<PersonGroupListVM>();
		foreach(PersonGroupListVM editableGroup in EditablePersonVM.Groups)
		{
			PersonGroupListVM? group = groups.FirstOrDefault(x => x.Id == editableGroup.Id);

			if(group != null)
				groupList.Add(group);
		}

		// Groups is replaced before PropertyChanged is hooked, so this assignment does not mark
		// the person as changed.
		EditablePersonVM.Groups = groupList;
		EditablePersonVM.Groups.CollectionChanged += GroupsOnCollectionChanged;
		EditablePersonVM.PropertyChanged += ModelOnPropertyChanged;

		foreach(PersonGroupListVM group in AvailableGroups)
		{
			group.IsChecked = EditablePersonVM.Groups.Any(x => x.Id == group.Id);
		}

		IsChanged = false;
		IsEdit = true;
		IsCanEditPhoto = isCanEditPhoto;

		// Without photo rights AddPhotoCommand stays null.
		if(isCanEditPhoto)
			AddPhotoCommand = new RelayCommand(AddPhoto);

		AddGroupCommand = new RelayCommand<PersonGroupListVM>(AddGroup);
	}

	public AddPersonVM(IReadOnlyList<PersonGroupListVM> groups)
	{
		AvailableGroups = new ObservableCollection<PersonGroupListVM>(groups);

		AvailableGroupsView = (CollectionView)CollectionViewSource.GetDefaultView(AvailableGroups);
		AvailableGroupsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

		EditablePersonVM = new PersonDataVM();
		EditablePersonVM.Groups = new ObservableCollection<PersonGroupListVM>(AvailableGroups.Where(x => EditablePersonVM.Groups.Any(y => y.Id == x.Id)));
		EditablePersonVM.PropertyChanged += ModelOnPropertyChanged;
		EditablePersonVM.Groups.CollectionChanged += GroupsOnCollectionChanged;

		foreach(PersonGroupListVM group in AvailableGroups)
		{
			group.IsChecked = EditablePersonVM.Groups.Any(x => x.Id == group.Id);
		}

		IsChanged = false;
		IsEdit = false;

		AddPhotoCommand = new RelayCommand(AddPhoto);
		AddGroupCommand = new RelayCommand<PersonGroupListVM>(AddGroup);
	}

	private void GroupsOnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
	{
		// Only Add and Remove are expected, which is what AddGroup produces; any other action,
		// such as Reset or Move, throws.
		switch(e.Action)
		{
			case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
			case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
				IsChanged = true;
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Toggles membership: a group whose Id is absent is added and checked, otherwise it is removed
	/// and unchecked; a null argument does nothing.
	/// </summary>
	private void AddGroup(PersonGroupListVM personGroup)
	{
		if(personGroup != null)
		{
			if(EditablePersonVM.Groups.All(x => x.Id != personGroup.Id))
			{
				EditablePersonVM.Groups.Add(personGroup);
				personGroup.IsChecked = true;
			}
			else
			{
				EditablePersonVM.Groups.Remove(personGroup);
				personGroup.IsChecked = false;
			}
		}
	}

	private void AddPhoto()
	{
		try
		{
			using(System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog())
			{
				fileDialog.Multiselect = false;
				fileDialog.Filter = @"Изображения (*.jpg, *.jpeg, *.png) | *.jpg;*.jpeg;*.png|Все файлы (*.*)|*.*";
				if(fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					string fileName = fileDialog.FileName;
					byte[] image = File.ReadAllBytes(fileName);

					if(IsCanEditPhoto)
						EditablePersonVM.SetPhoto(image);
					else
					{
						// New-person path: start from a fresh model, use the full file path as ID
						// and take the name parts from the file name split on spaces.
						EditablePersonVM.Model = new PersonData();
						EditablePersonVM.ID = fileName;
						EditablePersonVM.SetPhoto(image);

						string fileNameWithOutExtension = Path.GetFileNameWithoutExtension(fileName);
						string[] parts = fileNameWithOutExtension.Split([' '], StringSplitOptions.RemoveEmptyEntries);

						// Example: "Ivanov Ivan Petrovich.png" gives SurName Ivanov, Name Ivan and
						// Patronymic Petrovich; with only two words Patronymic is empty, and words
						// past the third are ignored.
						string surName = parts.ElementAtOrDefault(0) ?? string.Empty;
						string name = parts.ElementAtOrDefault(1) ?? string.Empty;
						string patronymic = parts.ElementAtOrDefault(2) ?? string.Empty;

						EditablePersonVM.SurName = surName;
						EditablePersonVM.Name = name;
						EditablePersonVM.Patronymic = patronymic;
					}
				}
			}
		}
		catch(Exception e)
		{
			// Any failure from the dialog or the file read is written to the trace and the photo
			// is cleared.
			Trace.WriteLine(e);
			EditablePersonVM.SetPhoto(null);
		}
	}

	private void ModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		// Only these person fields count as edits; other property notifications leave IsChanged
		// alone.
		if(e.PropertyName == nameof(PersonDataVM.Name) ||
		   e.PropertyName == nameof(PersonDataVM.SurName) ||
		   e.PropertyName == nameof(PersonDataVM.Patronymic) ||
		   e.PropertyName == nameof(PersonDataVM.Information) ||
		   e.PropertyName == nameof(PersonDataVM.Birthday) ||
		   e.PropertyName == nameof(PersonDataVM.Photo) ||
		   e.PropertyName == nameof(PersonDataVM.Groups) ||
		   e.PropertyName == nameof(PersonDataVM.IsFemale) ||
		   e.PropertyName == nameof(PersonDataVM.IsMale))
		{
			IsChanged = true;
		}
	}

	public PersonData GetPersonData()
	{
		return EditablePersonVM.GetPersonData();
	}

	public override void Dispose()
	{
		base.Dispose();

		// Both handlers are removed before the person is disposed.
		EditablePersonVM.Groups.CollectionChanged -= GroupsOnCollectionChanged;
		EditablePersonVM.PropertyChanged -= ModelOnPropertyChanged;
		EditablePersonVM.Dispose();
	}
}
