/*
 * Drives the person-storage settings screen: it checks the storage connection, loads the licence,
 * persons and groups from the service, and keeps them in observable collections shown through
 * sorted, filtered collection views. Commands open single, bulk-add or bulk-edit editors, delete
 * or restore persons, and add, rename or remove groups, each call going to the service and then
 * being mirrored into the local collections. The _isAction flag serialises service calls and tells
 * the group-change handlers whether a change came from the user or from a reload. Back closes an
 * open editor first and leaves the screen only when nothing remains to save.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using JetBrains.Annotations;
using System.Windows.Threading;
using ConfigGUI.View;
using ConfigGUI.Model.Data;
using ConfigGUI.Helpers.Wpf;
using ConfigGUI.ViewModel.Base;
using MaterialDesignThemes.Wpf;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using ConfigGUI.Resources.Dialog;
using ConfigGUI.Utils;
using System.Windows.Media;
using RendaTra;
using TelreRex;

namespace ConfigGUI.ViewModel;

public sealed class PersonStorageSettingsViewModel : HttpServiceViewModel<PersonStorageSettings, DataModel>
{
	/// <summary>
	/// Busy flag for service calls. SaveGroupList, SaveEditPerson, SaveNewPerson and
	/// CheckDBConnection return at once while it is set; while it is set, group adds and removes
	/// are not counted as user edits.
	/// </summary>
	private bool _isAction;
	private string _filterSurname;
	private string _filterName;
	private string _filterPatronymic;
	private PersonGroupListVM _filterPersonGroup;
	private AddPersonVM _addPersonVM;
	private AddPersonsVM _addPersonsVM;
	private EditPersonsVM _editPersonsVM;

	private ObservableCollection<PersonGroupListVM> _groups;
	private int _maxPersonsLicense;
	private bool _isLicenseExpired;
	private CollectionView _availableGroupsView;
	private ObservableCollection<PersonDataVM> _persons;
	private CollectionView _personsView;
	private bool _isDBConnectionValid;
	private bool _isDBFacesConnectionValid;
	/// <summary>
	/// Set when the user adds, removes, renames or recolours a group; cleared only after
	/// SaveGroupList succeeds. It decides whether Save and Back must write groups.
	/// </summary>
	private bool _isCanSaveGroups;
	/// <summary>
	/// Calls RefreshListView with a 400 ms delay; filter changes and SavePerson go through it
	/// instead of refreshing the view directly.
	/// </summary>
	private readonly DelayedAction _delayedAction;

	private bool _filterDeletedPerson;

	private bool _filterMigrationFailedPerson;
	/// <summary>
	/// Starts empty, so migration lookups made before the report arrives match no person.
	/// </summary>
	private IReadOnlyList<Guid> _failedMigrationPersonList = Array.Empty<Guid>();

	private bool _isMultipleSelection;

	private PersonDataVM _selectedItem;

	/// <summary>
	/// Read on each access, so it follows whatever server is active at that moment.
	/// </summary>
	private ServerData Server => Model.Data.ActiveServer.Data;

	public ICommand AddPersonCommand { get; }
	public ICommand AddPersonsCommand { get; }
	public ICommand SaveCommand { get; }
	public ICommand EditPersonCommand { get; }
	public ICommand AddGroupCommand { get; }
	public ICommand DeleteGroupCommand { get; }
	public ICommand DeletePersonCommand { get; }
	public ICommand MultipleSelectionCommand { get; }
	public ICommand EditPersonsCommand { get; }
	public ICommand SelectAllCommand { get; }
	public ICommand DeselectAllCommand { get; }
	public ICommand DeletePersonsCommand { get; }
	public ICommand RestorePersonsCommand { get; }

	private bool IsDBConnectionValid
	{
		get => _isDBConnectionValid;
		set => RaisePropertyChanged(ref _isDBConnectionValid, value);
	}

	public bool IsDBFacesConnectionValid
	{
		get => _isDBFacesConnectionValid;
		// Besides storing the value, asks the five commands whose CanExecute reads this flag to
		// re-query, so their buttons enable or disable as soon as the connection state changes.
		private set
		{
			RaisePropertyChanged(ref _isDBFacesConnectionValid, value);
			((RelayCommand)AddPersonCommand).RaiseCanExecuteChanged();
			((RelayCommand)AddPersonsCommand).RaiseCanExecuteChanged();
			((RelayCommand)AddGroupCommand).RaiseCanExecuteChanged();
			((RelayCommand<PersonGroupListVM>)DeleteGroupCommand).RaiseCanExecuteChanged();
			((RelayCommand<PersonDataVM>)RestorePersonCommand).RaiseCanExecuteChanged();
		}
	}

	public CollectionView AvailableGroupsView
	{
		get => _availableGroupsView;
		set => RaisePropertyChanged(ref _availableGroupsView, value);
	}

	/// <summary>
	/// The raw list behind PersonsView; every person is kept here and only the view applies
	/// filtering and sorting.
	/// </summary>
	private ObservableCollection<PersonDataVM> Persons
	{
		get => _persons;
		set => RaisePropertyChanged(ref _persons, value);
	}

	private ObservableCollection<PersonGroupListVM> Groups
	{
		get => _groups;
		set => RaisePropertyChanged(ref _groups, value);
	}

	public bool IsLicenseExpired
	{
		get => _isLicenseExpired;
		private set => RaisePropertyChanged(ref _isLicenseExpired, value);
	}

	public int MaxPersonsLicense
	{
		get => _maxPersonsLicense;
		private set => RaisePropertyChanged(ref _maxPersonsLicense, value);
	}

	public AddPersonVM AddPersonVM
	{
		get => _addPersonVM;
		private set
		{
			// Pauses the auto-loader while an editor is open and resumes it when the editor is
			// cleared to null. This needs PersonAutoLoader to exist, which happens in
			// InitializePersonLoader.
			PersonAutoLoader.Suspend = value is not null;

			RaisePropertyChanged(ref _addPersonVM, value);
		}
	}

	public AddPersonsVM AddPersonsVM
	{
		get => _addPersonsVM;
		private set
		{
			PersonAutoLoader.Suspend = value is not null;

			RaisePropertyChanged(ref _addPersonsVM, value);
		}
	}

	public EditPersonsVM EditPersonsVM
	{
		get => _editPersonsVM;
		private set
		{
			PersonAutoLoader.Suspend = value is not null;

			RaisePropertyChanged(ref _editPersonsVM, value);
		}
	}

	public CollectionView PersonsView
	{
		get => _personsView;
		private set => RaisePropertyChanged(ref _personsView, value);
	}

	public string FilterSurname
	{
		get => _filterSurname;
		set => RaisePropertyChanged(ref _filterSurname, value);
	}

	public string FilterName
	{
		get => _filterName;
		set => RaisePropertyChanged(ref _filterName, value);
	}

	public string FilterPatronymic
	{
		get => _filterPatronymic;
		set => RaisePropertyChanged(ref _filterPatronymic, value);
	}

	public PersonGroupListVM FilterPersonGroup
	{
		get => _filterPersonGroup;
		set => RaisePropertyChanged(ref _filterPersonGroup, value);
	}

	public bool FilterDeletedPerson
	{
		get => _filterDeletedPerson;
		set => RaisePropertyChanged(ref _filterDeletedPerson, value);
	}

	public bool FilterMigrationFailedPerson
	{
		get => _filterMigrationFailedPerson;
		set => RaisePropertyChanged(ref _filterMigrationFailedPerson, value);
	}

	public bool IsMultipleSelection
	{
		get => _isMultipleSelection;
		private set => RaisePropertyChanged(ref _isMultipleSelection, value);
	}

	public PersonDataVM SelectedItem
	{
		get => _selectedItem;
		set => RaisePropertyChanged(ref _selectedItem, value);
	}

	public ICommand RestorePersonCommand { get; }

	public bool IsMaxPersonsLimitExceeded
	{
		// True while the licence allows more persons than the non-deleted ones held. With a limit
		// of 100: 99 active gives true, 100 gives false. An expired licence sets the limit to 0,
		// which makes it false for any count.
		get => MaxPersonsLicense > Persons.Count(x => !x.IsDeleted);
	}

	/// <summary>
	/// Builds a new parameter set on each read, with the current service address and a 3-second
	/// timeout.
	/// </summary>
	private RequestParameters RequestParameters => new RequestParameters
	{
		ServerAddress = ServiceUri,
		Timeout = TimeSpan.FromSeconds(3),
	};

	/// <summary>
	/// Assigned in InitializePersonLoader after the first successful connection check; until then
	/// it holds no loader.
	/// </summary>
	[NotNull]
	public AutoLoader<PersonDataVM, PersonData> PersonAutoLoader { get; private set; }

	/// <summary>
	/// Builds every command, then wraps Persons in its default collection view with the person
	/// filter and sort order attached, before any data is loaded.
	/// </summary>
	public PersonStorageSettingsViewModel(AnalyticServiceHttp httpService) : base(httpService)
	{
		// AddPerson and AddPersons are enabled only with a valid storage connection, an unexpired
		// licence and room under the person limit.
		AddPersonCommand = new RelayCommand(AddPerson, () =>
			IsDBFacesConnectionValid && !IsLicenseExpired && IsMaxPersonsLimitExceeded);
		AddPersonsCommand = new RelayCommand(AddPersons, () =>
			IsDBFacesConnectionValid && !IsLicenseExpired && IsMaxPersonsLimitExceeded);
		SaveCommand = new RelayCommand(SavePerson, CanSavePerson);
		DeletePersonCommand = new RelayCommand<PersonDataVM>(DeletePerson);
		EditPersonCommand = new RelayCommand<PersonDataVM>(EditPerson);
		// Filter edits and saves both schedule a refresh through this object.
		_delayedAction = new DelayedAction(RefreshListView, TimeSpan.FromMilliseconds(400));
		AddGroupCommand = new RelayCommand(AddGroup, () => IsDBFacesConnectionValid);
		DeleteGroupCommand = new RelayCommand<PersonGroupListVM>(DeleteGroup, _ => IsDBFacesConnectionValid);
		RestorePersonCommand = new RelayCommand<PersonDataVM>(RestorePerson, _ => IsDBFacesConnectionValid && IsMaxPersonsLimitExceeded);
		MultipleSelectionCommand = new RelayCommand(MultipleSelection);
		EditPersonsCommand = new RelayCommand<object>(EditPersons);
		SelectAllCommand = new RelayCommand<object>(SelectAll);
		DeselectAllCommand = new RelayCommand<object>(DeselectAll);
		DeletePersonsCommand = new RelayCommand<object>(DeletePersons);
		RestorePersonsCommand = new RelayCommand<object>(RestorePersons);
		Persons = new ObservableCollection<PersonDataVM>();
		// The default view is shared by every binding to Persons, so the filter and sort set here
		// apply to all of them.
		PersonsView = (CollectionView)CollectionViewSource.GetDefaultView(Persons);
		PersonsView.Filter = FilterPerson;
		// Non-deleted persons come first, because false sorts before true; ties are then ordered
		// by surname, name and patronymic.
		PersonsView.SortDescriptions.Add(new SortDescription(nameof(PersonDataVM.IsDeleted), ListSortDirection.Ascending));
		PersonsView.SortDescriptions.Add(new SortDescription(nameof(PersonDataVM.SurName), ListSortDirection.Ascending));
		PersonsView.SortDescriptions.Add(new SortDescription(nameof(PersonDataVM.Name), ListSortDirection.Ascending));
		PersonsView.SortDescriptions.Add(new SortDescription(nameof(PersonDataVM.Patronymic), ListSortDirection.Ascending));
	}

	/// <summary>
	/// Must run after Persons has been filled, because the migration marks are set only on persons
	/// already in the collection.
	/// </summary>
	private void InitializePersonLoader()
	{
		PersonAutoLoader = new PersonAutoLoader(PersonsView, _httpService, RequestParameters);
		PersonAutoLoader.FirstLoading();
		// Each person ID is parsed as a Guid, so an ID that is not a Guid string throws here. The
		// marks use whatever failed list is held at this moment.
		var personVMs = Persons.Where(r => _failedMigrationPersonList.Contains(Guid.Parse(r.ID))).ToArray();
		foreach (var PersonVM in personVMs) PersonVM.HasMigrationFailed = true;
	}

	private Uri ServiceUri => GetServerUri(Server);

	/// <summary>
	/// Bulk delete: confirms, copies the selected persons and hands them with the full list to a
	/// dialog that performs the deletion.
	/// </summary>
	private async void DeletePersons([NotNull] object selectedItems)
	{
		if (selectedItems is null)
			throw new ArgumentNullException(nameof(selectedItems));

		var dialog = new YesNoSimpleModalDialog
		{
			Title = "ПОДТВЕРЖДЕНИE УДАЛЕНИЯ ПЕРСОН",
			MainText = "Вы действительно хотите удалить персон?",
		};

		// An InvalidOperationException from showing the dialog is treated the same as the user
		// answering no.
		try
		{
			if (!await MaterialDesignDialogHelper.ShowDialog<bool>(dialog))
				return;
		}
		catch (InvalidOperationException)
		{
			return;
		}

		// The parameter must be an IList of PersonDataVM; any other element type fails in Cast
		// when the copy is enumerated.
		var items = (System.Collections.IList)selectedItems;
		var xs = items.Cast<PersonDataVM>();
		// Copying detaches the batch from the live selection, so later selection changes do not
		// alter what the dialog processes.
		var selectedPersons = new ObservableCollection<PersonDataVM>(xs);

		var serverData = Model.Data.ActiveServer.Data;
		var serviceUri = GetServerUri(serverData);

		var httpPersonUploader = new HttpPersonUploader(_httpService, serviceUri);
		var deleteDialog = new DeletePersonsDialog(httpPersonUploader, selectedPersons, Persons);
		// The dialog returns true when the list changed; only then is the view refreshed so
		// sorting and the deleted filter are applied again.
		bool needRefresh = await MaterialDesignDialogHelper.ShowDialog<bool>(deleteDialog);
		if (needRefresh)
			PersonsView.Refresh();
	}

	/// <summary>
	/// Bulk restore, following the same steps as DeletePersons but with the restore dialog.
	/// </summary>
	private async void RestorePersons([NotNull] object selectedItems)
	{
		if (selectedItems is null)
			throw new ArgumentNullException(nameof(selectedItems));

		var dialog = new YesNoSimpleModalDialog
		{
			Title = "ПОДТВЕРЖДЕНИE ВОССТАНОВЛЕНИЯ ПЕРСОН",
			MainText = "Вы действительно хотите восстановить персон?",
		};

		try
		{
			if (!await MaterialDesignDialogHelper.ShowDialog<bool>(dialog))
				return;
		}
		catch (InvalidOperationException)
		{
			return;
		}

		var items = (System.Collections.IList)selectedItems;
		var xs = items.Cast<PersonDataVM>();
		var selectedPersons = new ObservableCollection<PersonDataVM>(xs);

		var serverData = Model.Data.ActiveServer.Data;
		var serviceUri = GetServerUri(serverData);

		var httpPersonUploader = new HttpPersonUploader(_httpService, serviceUri);
		var restoreDialog = new RestorePersonsDialog(httpPersonUploader, selectedPersons, Persons);
		bool needRefresh = await MaterialDesignDialogHelper.ShowDialog<bool>(restoreDialog);
		if (needRefresh)
			PersonsView.Refresh();
	}

	/// <summary>
	/// Clears the given selection list in place.
	/// </summary>
	private void DeselectAll([NotNull] object selectedItems)
	{
		if (selectedItems is null)
			throw new ArgumentNullException(nameof(selectedItems));

		var list = (System.Collections.IList)selectedItems;

		list.Clear();
	}

	/// <summary>
	/// Fills the given selection list from the unfiltered Persons collection, so persons hidden by
	/// the current filter are added as well.
	/// </summary>
	private void SelectAll([NotNull] object selectedItems)
	{
		if (selectedItems is null)
			throw new ArgumentNullException(nameof(selectedItems));

		var list = (System.Collections.IList)selectedItems;

		foreach (var select in Persons)
		{
			list.Add(select);
		}
	}

	/// <summary>
	/// Opens the bulk editor on a copy of the selection and a snapshot of the groups; assigning
	/// EditPersonsVM pauses the auto-loader.
	/// </summary>
	private void EditPersons([NotNull] object selectedItems)
	{
		if (selectedItems is null)
			throw new ArgumentNullException(nameof(selectedItems));

		var items = (System.Collections.IList)selectedItems;
		var xs = items.Cast<PersonDataVM>();
		var selectedPersons = new ObservableCollection<PersonDataVM>(xs);

		var serverData = Model.Data.ActiveServer.Data;
		var serviceUri = GetServerUri(serverData);

		var httpPersonUploader = new HttpPersonUploader(_httpService, serviceUri);
		EditPersonsVM = new EditPersonsVM(httpPersonUploader, selectedPersons, Groups.ToList());
	}

	/// <summary>
	/// Toggles multi-select mode; switching it on clears the single selected item.
	/// </summary>
	private void MultipleSelection()
	{
		IsMultipleSelection = !IsMultipleSelection;

		if (IsMultipleSelection)
			SelectedItem = null;
	}

	/// <summary>
	/// Restores one deleted person after confirmation, then updates the local item only when the
	/// service reports success.
	/// </summary>
	private async void RestorePerson(PersonDataVM person)
	{
		try
		{
			var yesNoSimpleModalDialog = new YesNoSimpleModalDialog
			{
				Title = "ПОДТВЕРЖДЕНИE ВОССТАНОВЛЕНИЯ ПЕРСОНЫ",
				MainText = "Вы действительно хотите восстановить персону?",
			};

			var result = await MaterialDesignDialogHelper.ShowDialog<bool>(yesNoSimpleModalDialog);
				
			if (!result) return;

			// Marks a service call in progress and sets IsConnect for the duration of the call;
			// the finally block resets both flags on every exit path.
			_isAction = true;

			IsConnect = true;

			// Both the database and the faces storage connection must have been checked
			// successfully before any change is sent.
			if (!IsDBConnectionValid || !IsDBFacesConnectionValid)
			{
				ConnectError = "Установите соединение с базой данных.";
				return;
			}
				
			ConnectError = null;
			SuccessStatus = null;

			var serverData = Model.Data.ActiveServer.Data;
			var serviceUri = GetServerUri(serverData);

			var request = new ModifyObjectRequest()
			{
				ObjectID = person.ID,
			};
			// Calls the service overload that takes the address and request; a false result or an
			// error text left in ConnectError counts as failure.
			bool personDataResult = await RestorePerson(serviceUri, request);
			if (personDataResult && string.IsNullOrWhiteSpace(ConnectError))
			{
				// Updates the flag locally instead of reloading. The refresh re-sorts the item
				// and, with the deleted filter set, removes it from the shown list.
				person.IsDeleted = false;
				SuccessStatus = "Изменения успешно сохранены";
				PersonsView.Refresh();
			}
			else if (!string.IsNullOrWhiteSpace(ConnectError))
			{
				return;
			}
			else
			{
				ConnectError = "Ошибка обработки данных на сервере";
			}
		}
		finally
		{
			// Runs on every exit, including the early returns after the dialog and the connection
			// check.
			_isAction = false;
			IsConnect = false;
		}
	}

	/// <summary>
	/// Deletes one person after confirmation, mirroring RestorePerson but setting IsDeleted to true
	/// on success.
	/// </summary>
	private async void DeletePerson(PersonDataVM person)
	{
		try
		{
			var yesNoSimpleModalDialog = new YesNoSimpleModalDialog
			{
				Title = "ПОДТВЕРЖДЕНИE УДАЛЕНИЯ ПЕРСОНЫ",
				MainText = "Вы действительно хотите удалить персону?",
			};

			var dialogHost = new DialogHost();

			try
			{
				var result = await MaterialDesignDialogHelper.ShowDialog<bool>(yesNoSimpleModalDialog);
				
				if (!result) return;
			}
			catch (InvalidOperationException)
			{
				return;
			}


			_isAction = true;

			IsConnect = true;

			if (!IsDBConnectionValid || !IsDBFacesConnectionValid)
			{
				ConnectError = "Установите соединение с базой данных.";
				return;
			}
				
			ConnectError = null;
			SuccessStatus = null;

			var serverData = Model.Data.ActiveServer.Data;
			var serviceUri = GetServerUri(serverData);

			var request = new ModifyObjectRequest()
			{
				ObjectID = person.ID,
			};
			bool personDataResult = await DeletePerson(serviceUri, request);
			if (personDataResult && string.IsNullOrWhiteSpace(ConnectError))
			{
				// With the deleted filter off, the refresh that follows hides the person, while
				// the item stays in Persons.
				person.IsDeleted = true;
				SuccessStatus = "Изменения успешно сохранены";
				PersonsView.Refresh();
			}
			else if (!string.IsNullOrWhiteSpace(ConnectError))
			{
				return;
			}
			else
			{
				ConnectError = "Ошибка обработки данных на сервере";
			}
		}
		finally
		{
			_isAction = false;
			IsConnect = false;
		}
	}

	/// <summary>
	/// Adds a group with the default colour and a placeholder name, then saves the whole group list
	/// at once. The Add raises CollectionChanged, which marks the groups changed because _isAction
	/// is clear.
	/// </summary>
	private async void AddGroup()
	{
		Groups?.Add(new PersonGroupListVM(new PersonGroup
		{
			Color = ColorHelper.DefaultColor,
			Name = "Новая группа",
			ID = Guid.Empty.ToString("N"),
		}));

		// Nothing runs after this await, so leaving the UI context through ConfigureAwait(false)
		// affects no later code in this method.
		await SaveGroupList().ConfigureAwait(false);
	}

	/// <summary>
	/// Removes a group after confirmation and saves the group list right away; SaveGroupList then
	/// strips the removed group from every person.
	/// </summary>
	private async void DeleteGroup(PersonGroupListVM personGroup)
	{
		var yesNoSimpleModalDialog = new YesNoSimpleModalDialog
		{
			Title = "ПОДТВЕРЖДЕНИE УДАЛЕНИЯ ГРУППЫ",
			MainText = "Вы действительно хотите удалить группу? Не забудьте сохранить изменения!",
		};

		var result = await MaterialDesignDialogHelper.ShowDialog<bool>(yesNoSimpleModalDialog);
		
		if (!result) return;

		Groups?.Remove(personGroup);

		await SaveGroupList().ConfigureAwait(false);
	}

	/// <summary>
	/// CanExecute for Save: with the single editor open it depends on the editor's fields, with the
	/// bulk editor open it is always true, and otherwise only pending group changes enable it.
	/// </summary>
	private bool CanSavePerson()
	{
		if (AddPersonVM is not null) return CanSaveNewPerson();
			
		else if (EditPersonsVM is not null) return true;

		return _isCanSaveGroups;
	}

	/// <summary>
	/// Opens the single editor on an existing person. Photo editing is allowed only for persons in
	/// the failed-migration list, and only while the licence is valid.
	/// </summary>
	private void EditPerson(PersonDataVM person)
	{
		AddPersonVM = new AddPersonVM(person, Groups.ToList(), IsCanEditPhoto(person) && !IsLicenseExpired);
	}

	/// <summary>
	/// True only when the person's ID is in the failed-migration list; Guid.Parse throws if the ID
	/// is not a Guid.
	/// </summary>
	private bool IsCanEditPhoto(PersonDataVM person) => _failedMigrationPersonList.Any(x => x == Guid.Parse(person.ID));

	/// <summary>
	/// A person can be saved only with both photo values set and at least one non-blank name part.
	/// For example, a photo with only a surname filled passes, while all three parts blank fail.
	/// </summary>
	private bool CanSaveNewPerson()
	{
		if (AddPersonVM is null)
			return false;

		if (AddPersonVM.EditablePersonVM.PhotoData == null)
			return false;

		if (AddPersonVM.EditablePersonVM.Photo is null)
			return false;
			
		if (string.IsNullOrWhiteSpace(AddPersonVM.EditablePersonVM.Name) && 
		    string.IsNullOrWhiteSpace(AddPersonVM.EditablePersonVM.SurName) && 
		    string.IsNullOrWhiteSpace(AddPersonVM.EditablePersonVM.Patronymic))
			return false;
			
		return true;
	}

	/// <summary>
	/// Saves whatever is pending: the open single editor first, then changed groups, after which it
	/// reloads the migration report and schedules a view refresh.
	/// </summary>
	private async void SavePerson()
	{
		try
		{
			if (AddPersonVM is not null)
			{
				var result = true;
				// MatchName finds a person with the same full name; the user must confirm before a
				// duplicate is saved.
				if (Persons.FirstOrDefault(MatchName) is not null)
				{
					var yesNoSimpleModalDialog = new YesNoSimpleModalDialog
					{
						Title = "ПОДТВЕРЖДЕНИЕ СОХРАНЕНИЯ",
						MainText = "Персона с указанными данными уже существует. Сохранить?",
					};
					
					result = await MaterialDesignDialogHelper.ShowDialog<bool>(yesNoSimpleModalDialog);
				}

				if (result)
				{
					// The editor decides between updating an existing person, with optional photo
					// re-upload, and creating a new one.
					if (AddPersonVM.IsEdit) await SaveEditPerson(AddPersonVM.IsCanEditPhoto);
					else await SaveNewPerson();
				}
			}

			if (_isCanSaveGroups) await SaveGroupList();

			// The failed-migration list is fetched again after a save, so filters and photo-edit
			// permission use the current report.
			await CheckDBMigrationReportPersons();
			_delayedAction.Invoke();
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Exact, case-sensitive comparison of all three name parts with the editor's values. Requires
	/// AddPersonVM to be set.
	/// </summary>
	private bool MatchName(PersonDataVM x)
	{
		// When editing, the person being edited is excluded by ID so it does not count as its own
		// duplicate.
		if (AddPersonVM.IsEdit)
			return x.Name == AddPersonVM.EditablePersonVM.Name &&
			       x.SurName == AddPersonVM.EditablePersonVM.SurName &&
			       x.Patronymic == AddPersonVM.EditablePersonVM.Patronymic &&
			       x.ID != AddPersonVM.EditablePersonVM.ID;

		return x.Name == AddPersonVM.EditablePersonVM.Name &&
		       x.SurName == AddPersonVM.EditablePersonVM.SurName &&
		       x.Patronymic == AddPersonVM.EditablePersonVM.Patronymic;
	}

	/// <summary>
	/// Sends all groups to the service and, on success, rebuilds Groups from the list the service
	/// returns, then strips groups that no longer exist from each person.
	/// </summary>
	private async Task SaveGroupList()
	{
		// Skipped while another call is running; the caller then sees no error and the changed
		// flag stays set.
		if (_isAction)
			return;
		try
		{
			_isAction = true;

			IsConnect = true;

			if (!IsDBConnectionValid || !IsDBFacesConnectionValid)
			{
				ConnectError = "Установите соединение с базой данных.";
				return;
			}

			ConnectError = null;
			SuccessStatus = null;
			var serverData = Model.Data.ActiveServer.Data;
			var serviceUri = GetServerUri(serverData);
			var list = Groups.Select(Convert).ToList();

			bool result = await UpdateGroupList(serviceUri, list);
			// The list is fetched whether or not the update succeeded, but it is used only in the
			// success branch.
			var groupList = await GetAllGroupListAsync(serviceUri);
			if (result && string.IsNullOrWhiteSpace(ConnectError))
			{
				if (groupList is not null)
				{
					// The old group view models are unhooked and disposed before the collection is
					// replaced, so their events no longer reach this class.
					Groups.CollectionChanged -= GroupsOnCollectionChanged;
					foreach (var group in Groups)
					{
						group.PropertyChanged -= GroupVM_PropertyChanged;
						group.Dispose();
					}

					Groups = new ObservableCollection<PersonGroupListVM>();
					AvailableGroupsView = (CollectionView)CollectionViewSource.GetDefaultView(Groups);
					AvailableGroupsView.SortDescriptions.Add(new SortDescription(nameof(PersonGroupListVM.ToSort), ListSortDirection.Descending));
					AvailableGroupsView.SortDescriptions.Add(new SortDescription(nameof(PersonGroupListVM.Name), ListSortDirection.Ascending));
					Groups.CollectionChanged += GroupsOnCollectionChanged;
					foreach (var group in groupList)
					{
						var groupVM = new PersonGroupListVM(group);
						groupVM.PropertyChanged += GroupVM_PropertyChanged;
						Groups.Add(groupVM);
					}

					// Person group lists are matched to the new groups by Id; ToList copies each
					// list so removing entries during the loop is allowed.
					foreach (var personDataVM in Persons)
					{
						foreach (var groupListVM in personDataVM.Groups.ToList())
						{
							if (groupListVM is not null)
							{
								if (Groups.All(x => x.Id != groupListVM.Id))
								{
									groupListVM.PropertyChanged -= GroupVM_PropertyChanged;
									personDataVM.Groups.Remove(groupListVM);
								}
							}
						}
					}
				}

				// Cleared on success even when the reload returned no list.
				_isCanSaveGroups = false;
				SuccessStatus = "Изменения успешно сохранены";
			}
			else if (!string.IsNullOrWhiteSpace(ConnectError))
			{
				return;
			}
			else
			{
				ConnectError = "Ошибка обработки данных на сервере";
			}
		}
		finally
		{
			_isAction = false;
			IsConnect = false;
		}
	}

	/// <summary>
	/// Copies colour, Id and name into the model type sent to the service.
	/// </summary>
	private static PersonGroup Convert(PersonGroupListVM personGroup)
	{
		return new PersonGroup
		{
			Color = personGroup.Color,
			ID = personGroup.Id,
			Name = personGroup.Name,
		};
	}

	/// <summary>
	/// Sends the edited person to the service and replaces the local item with the person the
	/// service returns.
	/// </summary>
	private async Task SaveEditPerson(bool reUploadPhoto = false)
	{
		// The check is repeated inside the try because the editor state can change while the call
		// is waiting to start.
		if (!CanSaveNewPerson()) return;

		if (AddPersonVM is not null)
		{
			if (_isAction)
				return;
			try
			{
				if (!CanSaveNewPerson()) return;

				_isAction = true;

				IsConnect = true;

				if (!IsDBConnectionValid || !IsDBFacesConnectionValid)
				{
					ConnectError = "Установите соединение с базой данных.";
					return;
				}

				ConnectError = null;
				SuccessStatus = null;

				var serverData = Model.Data.ActiveServer.Data;
				var serviceUri = GetServerUri(serverData);
				var person = AddPersonVM.GetPersonData();

				var httpPersonEditor = new HttpPersonUploader(_httpService, serviceUri);
				// reUploadPhoto comes from the editor's photo-edit permission; the cancellation
				// token is None, so a running edit cannot be cancelled here.
				IUploadStatus status = await httpPersonEditor.EditAsync(person, CancellationToken.None, reUploadPhoto);

				var successStatus = status as SuccessStatus;
				var failStatus = status as FailStatus;
				var personDataResult = successStatus?.AddedPerson;

				if (successStatus is not null && string.IsNullOrWhiteSpace(ConnectError))
				{
					// The old item is found by the ID the service returns, removed and replaced by
					// a fresh view model; the view's sort places the new one.
					var personVmToReplace = Persons.First(x => x.ID == personDataResult.PersonID);
					Persons.Remove(personVmToReplace);
					Persons.Add(new PersonDataVM(personDataResult, Groups, true));
					// Clearing IsChanged stops Back from asking again about changes that are now
					// saved.
					AddPersonVM.IsChanged = false;
					SuccessStatus = "Изменения успешно сохранены";
				}
				else if (!string.IsNullOrWhiteSpace(ConnectError))
				{
					return;
				}
                else
                {
	                // A FailStatus supplies its own message; any other non-success result gets the
	                // generic server-error text.
	                ConnectError = failStatus is not null
		                ? failStatus.Message
		                : "Ошибка обработки данных на сервере";
				}
			}
			catch (Exception ex)
			{
				ConnectError = ex.Message;
			}
			finally
			{
				_isAction = false;
				IsConnect = false;
			}
		}
	}

	/// <summary>
	/// Uploads a new person and adds the result to Persons without reloading the whole list.
	/// </summary>
	private async Task SaveNewPerson()
	{
		if (!CanSaveNewPerson()) return;

		if (AddPersonVM is not null)
		{
			if (_isAction)
				return;

			try
			{
				if (!CanSaveNewPerson()) return;
				
				_isAction = true;

				IsConnect = true;

				if (!IsDBConnectionValid || !IsDBFacesConnectionValid)
				{
					ConnectError = "Установите соединение с базой данных.";
					return;
				}
				
				ConnectError = null;
				SuccessStatus = null;
				
				var serverData = Model.Data.ActiveServer.Data;
				var serviceUri = GetServerUri(serverData);
				var person = AddPersonVM.GetPersonData();

				var httpPersonUploader = new HttpPersonUploader(_httpService, serviceUri);
				IUploadStatus status = await httpPersonUploader.UploadAsync(person, CancellationToken.None);

				var successStatus = status as SuccessStatus;
				var failStatus = status as FailStatus;
				var personDataResult = successStatus?.AddedPerson;

				if (successStatus is not null && string.IsNullOrWhiteSpace(ConnectError))
				{
					// Built from the person the service returns rather than from the editor's
					// data.
					var personDataVM = new PersonDataVM(personDataResult, Groups, true);
					Persons.Add(personDataVM);
					// The current editor is disposed and replaced by one built from the newly
					// created person; the setter keeps the auto-loader paused.
					AddPersonVM.Dispose();
					AddPersonVM = new AddPersonVM(personDataVM, Groups);
					SuccessStatus = "Изменения успешно сохранены";
				}
				else if (!string.IsNullOrWhiteSpace(ConnectError))
				{
					return;
				}
				else
				{
					ConnectError = failStatus is not null
						? failStatus.Message
						: "Ошибка обработки данных на сервере";
				}
			}
			catch (Exception ex)
			{
				ConnectError = ex.Message;
			}
			finally
			{
				_isAction = false;
				IsConnect = false;
			}
		}
	}

	
	/// <summary>
	/// Loads the migration report and keeps the IDs of persons whose migration failed; any error
	/// leaves the previous list unchanged.
	/// </summary>
	private async Task CheckDBMigrationReportPersons()
    {
	    try
	    {
		    var serverData = Model.Data.ActiveServer.Data;

		    var ServiceUri = GetServerUri(serverData);
		    // The report name selects which migration is checked; a null report means no failures,
		    // so the list becomes empty.
		    var MigrationDataReport = await GetReportMigrationsAsync(ServiceUri, "face-method-template-migration", CancellationToken.None, true);
		    if (MigrationDataReport is not null)
				_failedMigrationPersonList = MigrationDataReport.FailedObjects.OfType<PersonObjectMigrationFailed>().Select(x => x.PersonObjectId).ToList()!;
		    else
			    _failedMigrationPersonList = new List<Guid>();
	    }
	    catch
	    {
	    }
    }
	

	/// <summary>
	/// Checks the storage connection and, if it works, loads the licence, all persons and all
	/// groups, then starts the auto-loader. Runs once when the model is initialised.
	/// </summary>
	private async Task CheckDBConnection()
	{
		if (_isAction)
			return;
		
		try
		{
			_isAction = true;
			IsConnect = true;
			// Resetting both flags first disables every command gated on the connection until the
			// check succeeds.
			IsDBFacesConnectionValid = false;
			IsDBConnectionValid = false;
			ConnectError = null;
			SuccessStatus = null;
			var serverData = Model.Data.ActiveServer.Data;
			var serviceUri = GetServerUri(serverData);

			// Either a returned exception or an error text set during the call counts as failure;
			// an existing error text is kept, otherwise a generic one is set.
			var completeException = await CheckDBConnectionAsync(serviceUri, Server.StorageConfiguration.Connection, CancellationToken.None);

			if (completeException is not null || !string.IsNullOrWhiteSpace(ConnectError))
			{
				ConnectError = string.IsNullOrWhiteSpace(ConnectError)
					? "Соединение с базой данных установлено не было."
					: ConnectError;
				return;
			}

			IsDBConnectionValid = true;

			// Licence, persons and groups are fetched one after another; a missing licence does
			// not stop loading, but missing persons or groups do.
			var licenceInfo = await GetLicenseInfoAsync(serviceUri, CancellationToken.None);

			var persons = await GetAllPersonsAsync(serviceUri, CancellationToken.None);

			var groups = await GetAllGroupListAsync(serviceUri, CancellationToken.None);
			if (persons is null || groups is null || !string.IsNullOrWhiteSpace(ConnectError))
			{
				ConnectError = string.IsNullOrWhiteSpace(ConnectError)
					? "Соединение с базой данных установлено не было."
					: ConnectError;
				return;
			}

			// No licence info counts as expired. With licence info null, expired becomes true and
			// the limit 0, so adding is disabled.
			IsLicenseExpired = licenceInfo?.IsLicenseExpired ?? true;
			MaxPersonsLicense = IsLicenseExpired ? 0 : licenceInfo?.MaxPersons ?? 0;

			// A new collection and view are built so the sort descriptions are added to a fresh
			// default view.
			Groups = new ObservableCollection<PersonGroupListVM>();
			AvailableGroupsView = (CollectionView)CollectionViewSource.GetDefaultView(Groups);
			AvailableGroupsView.SortDescriptions.Add(new SortDescription(nameof(PersonGroupListVM.ToSort), ListSortDirection.Descending));
			AvailableGroupsView.SortDescriptions.Add(new SortDescription(nameof(PersonGroupListVM.Name), ListSortDirection.Ascending));
			// The handler is attached before the groups are added, but _isAction is set, so
			// loading does not mark the groups changed.
			Groups.CollectionChanged += GroupsOnCollectionChanged;
			foreach (var group in groups)
			{
				var groupVM = new PersonGroupListVM(group);
				groupVM.PropertyChanged += GroupVM_PropertyChanged;
				Groups.Add(groupVM);
			}

			// Persons is refilled in place instead of replaced, so PersonsView and its filter and
			// sort stay attached.
			Persons.Clear();
			
			foreach (var person in persons)
			{
				Persons.Add(new PersonDataVM(person, Groups, true));
			}

			InitializePersonLoader();
				
			// Set last, after data and loader are ready, so the commands it re-queries are enabled
			// only when everything is loaded.
			IsDBFacesConnectionValid = true;

			// An expired licence is reported as an error only when licence info was actually
			// returned.
			if (licenceInfo is not null && licenceInfo.IsLicenseExpired)
				ConnectError = "Срок действия лицензии истек.";
			else
				SuccessStatus = "Все данные получены.";
		}
		finally
		{
			_isAction = false;
			IsConnect = false;
		}
	}

	/// <summary>
	/// Opens an empty single editor with a snapshot of the current groups.
	/// </summary>
	private void AddPerson()
	{
		AddPersonVM = new AddPersonVM(Groups.ToList());
	}

	/// <summary>
	/// Opens the bulk uploader with the live Persons and Groups collections and the licence limit.
	/// </summary>
	private void AddPersons()
	{
		var serverData = Model.Data.ActiveServer.Data;
		var serviceUri = GetServerUri(serverData);

		var httpPersonUploader = new HttpPersonUploader(_httpService, serviceUri);
		AddPersonsVM = new AddPersonsVM(httpPersonUploader, Persons, Groups, MaxPersonsLicense);
	}

	/// <summary>
	/// Handles the back action: an open editor is closed first, one per press, in the order single,
	/// bulk add, bulk edit; with none open, pending group changes are offered for saving before
	/// navigating away.
	/// </summary>
	protected override async void Back()
	{
		// The base handling always runs before any editor is considered.
		base.Back();

		if (AddPersonVM is not null)
		{
			await ProcessAddPerson();
			return;
		}

		if (AddPersonsVM is not null)
		{
			await ProcessAddPersons();
			return;
		}

		if (EditPersonsVM is not null)
		{
			await ProcessEditPersons();
			return;
		}

		// ProcessGroupEdit returns true to stay on the screen.
		if (_isCanSaveGroups)
		{
			if (await ProcessGroupEdit()) return;
		}

		GoBack();
	}

	/// <summary>
	/// Returns true when the screen should stay: with no database connection, or when the user
	/// chose to save and the save left an error. Declining returns false and keeps the changed flag
	/// set.
	/// </summary>
	private async Task<bool> ProcessGroupEdit()
	{
		if (!IsDBConnectionValid)
			return true;

		var yesNoSimpleModalDialog = new YesNoSimpleModalDialog
		{
			Title = "ПОДТВЕРЖДЕНИЕ СОХРАНЕНИЯ",
			MainText = "Сохранить изменения?",
		};

		var result = await MaterialDesignDialogHelper.ShowDialog<bool>(yesNoSimpleModalDialog);
		
		if (result)
		{
			await SaveGroupList();

			if (!string.IsNullOrWhiteSpace(ConnectError)) 
			return true;
		}

		return false;
	}

	/// <summary>
	/// Closes the bulk editor, asking first only when it is still updating or has changes. Yes
	/// saves and then closes; no stops the update and closes. Without a database connection it
	/// closes without asking.
	/// </summary>
	private async Task ProcessEditPersons()
	{
		if (!IsDBConnectionValid)
		{
			EditPersonsVM.Dispose();
			EditPersonsVM = null;
			return;
		}

		if (!EditPersonsVM.IsUpdating && !EditPersonsVM.IsChanged)
		{
			EditPersonsVM.Dispose();
			EditPersonsVM = null;
			return;
		}

		var yesNoSimpleModalDialog = new YesNoSimpleModalDialog
		{
			Title = "ИЗМЕНЕНИЕ ПЕРСОН",
			MainText = "Сохранить изменения?",
		};

		var result = await MaterialDesignDialogHelper.ShowDialog<bool>(yesNoSimpleModalDialog);
		
		if (result)
		{
			await EditPersonsVM.SaveAsyncTask();

			EditPersonsVM.Dispose();
			EditPersonsVM = null;
		}
		else
		{
			EditPersonsVM.StopUpdating();
			EditPersonsVM.Dispose();
			EditPersonsVM = null;
		}
	}

	/// <summary>
	/// Closes the bulk uploader at once unless an upload is running with a valid connection; then
	/// it asks whether to interrupt, and answering no leaves it open.
	/// </summary>
	private async Task ProcessAddPersons()
	{
		if (!IsDBConnectionValid || !AddPersonsVM.IsUploading)
		{
			AddPersonsVM.Dispose();
			AddPersonsVM = null;
			return;
		}

		var yesNoSimpleModalDialog = new YesNoSimpleModalDialog
		{
			Title = "ДОБАВЛЕНИЕ ПЕРСОН",
			MainText = "Вы действительно хотите прервать добавление?",
		};

		var result = await MaterialDesignDialogHelper.ShowDialog<bool>(yesNoSimpleModalDialog);
		
		if (result)
		{
			AddPersonsVM.StopUploading();
			AddPersonsVM.Dispose();
			AddPersonsVM = null;
		}
	}

	/// <summary>
	/// Closes the single editor, offering to save first when it has unsaved, saveable changes and
	/// no call is in progress.
	/// </summary>
	private async Task ProcessAddPerson()
	{
		if (!IsDBConnectionValid)
		{
			AddPersonVM.Dispose();
			AddPersonVM = null;
			return;
		}

		if (AddPersonVM.IsChanged && CanSaveNewPerson() && !IsConnect)
		{
			// The prompt wording changes when MatchName finds a person with the same full name.
			var message = Persons.FirstOrDefault(MatchName) is not null
				? "Персона с указанными данными уже существует. Сохранить?"
				: "Сохранить персону?";
			
			var yesNoSimpleModalDialog = new YesNoSimpleModalDialog
			{
				Title = "ПОДТВЕРЖДЕНИЕ СОХРАНЕНИЯ",
				MainText = message,
			};
			
			var result = await MaterialDesignDialogHelper.ShowDialog<bool>(yesNoSimpleModalDialog);
			
			if (result)
			{
				if (AddPersonVM.IsEdit)
					await SaveEditPerson(AddPersonVM.IsCanEditPhoto);
				else
					await SaveNewPerson();
				
				// A failed save keeps the editor open so the user can correct it.
				if (!string.IsNullOrWhiteSpace(ConnectError))
					return;
			}
		}

		// The null check covers the case where the editor is already gone; after SaveNewPerson
		// this disposes the replacement editor.
		AddPersonVM?.Dispose();
		AddPersonVM = null;
	}

	/// <summary>
	/// Leaves for the storage settings screen, passing on the same model, container and HTTP
	/// service.
	/// </summary>
	private void GoBack()
	{
		NavigationManager.NavigateTo<StorageSettingsView, StorageSettingsViewModel, DataModel>(Model,
			ViewContainer, _httpService);
	}

	/// <summary>
	/// Marks groups changed on user adds and removes only; changes made while _isAction is set come
	/// from reloads and are ignored.
	/// </summary>
	private void GroupsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				if (!_isAction)
					_isCanSaveGroups = true;
				break;
			case NotifyCollectionChangedAction.Remove:
				if (!_isAction)
					_isCanSaveGroups = true;
				break;
			case NotifyCollectionChangedAction.Replace:
				break;
			case NotifyCollectionChangedAction.Move:
				break;
			case NotifyCollectionChangedAction.Reset:
				break;
			// Unknown action values throw.
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Name and colour edits mark the groups changed; this check ignores _isAction.
	/// </summary>
	private void GroupVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(PersonGroupListVM.Color) || e.PropertyName == nameof(PersonGroupListVM.Name))
		{
			_isCanSaveGroups = true;
		}
	}

	/// <summary>
	/// Filter for PersonsView: all conditions must hold. The deleted flag must equal
	/// FilterDeletedPerson, so the view shows either active or deleted persons, never both.
	/// </summary>
	private bool FilterPerson(object person)
	{
		if (person is PersonDataVM personVM)
		{
			if (personVM.IsDeleted == FilterDeletedPerson &&
				FilteringName(personVM) && FilteringSurname(personVM) && FilteringPatronymic(personVM) && FilteringGroup(personVM) && FilterMigration(personVM))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// An empty filter passes everyone; otherwise a person with no name fails. For example, filter
	/// "an" with Name null returns false.
	/// </summary>
	private bool FilteringName(PersonDataVM personVM)
	{
		if (string.IsNullOrEmpty(FilterName))
			return true;
		if (personVM.Name is not null && personVM.Name.ContainsIgnoreCase(FilterName))
			return true;

		return false;
	}

	private bool FilteringSurname(PersonDataVM personVM)
	{
		if (string.IsNullOrEmpty(FilterSurname))
			return true;
		if (personVM.SurName is not null && personVM.SurName.ContainsIgnoreCase(FilterSurname))
			return true;

		return false;
	}

	private bool FilteringPatronymic(PersonDataVM personVM)
	{
		if (string.IsNullOrEmpty(FilterPatronymic))
			return true;
		if (personVM.Patronymic is not null && personVM.Patronymic.ContainsIgnoreCase(FilterPatronymic))
			return true;

		return false;
	}

	/// <summary>
	/// Groups are matched by Id, so a group object rebuilt with the same Id still matches.
	/// </summary>
	private bool FilteringGroup(PersonDataVM personVM)
	{
		if (FilterPersonGroup is null)
			return true;
		if (personVM.Groups is not null && personVM.Groups.Any(x => x.Id == FilterPersonGroup.Id))
			return true;

		return false;
	}
	
	/// <summary>
	/// With the migration filter off every person passes; with it on, only IDs in the failed list.
	/// new Guid throws if an ID is not a Guid.
	/// </summary>
	private bool FilterMigration(PersonDataVM personVM)
	{
		return !FilterMigrationFailedPerson || _failedMigrationPersonList.Any(x => x == new Guid(personVM.ID));
	}

	/// <summary>
	/// Both checks are started without being awaited; each runs until its first await, and the two
	/// then continue in whatever order their calls complete.
	/// </summary>
	protected override void OnModelInitalized()
	{
		base.OnModelInitalized();
		CheckDBConnection().GetAwaiter();
		CheckDBMigrationReportPersons().GetAwaiter();
	}

	/// <summary>
	/// A navigation parameter, when given, must be a bool; it switches the failed-migration filter
	/// on or off.
	/// </summary>
	protected override void OnParameterInitialized()
	{
		if (Parameter is not null)
			FilterMigrationFailedPerson = (bool)Parameter;
	}
	
	/// <summary>
	/// Queued on the view's dispatcher so Refresh runs on the thread that owns the view, whichever
	/// thread the delayed callback arrives on.
	/// </summary>
	private void RefreshListView()
	{
		PersonsView.Dispatcher.BeginInvoke(() => PersonsView.Refresh());
	}

	protected override void OnPropertyChanged(string propertyName = null)
	{
		base.OnPropertyChanged(propertyName);

		// A change to any of the six filter properties schedules a refresh through _delayedAction
		// instead of refreshing immediately.
		if (propertyName == nameof(FilterPersonGroup) ||
		    propertyName == nameof(FilterName) ||
		    propertyName == nameof(FilterPatronymic) ||
		    propertyName == nameof(FilterSurname) ||
		    propertyName == nameof(FilterDeletedPerson) ||
		    propertyName == nameof(FilterMigrationFailedPerson))
		{
			_delayedAction.Invoke();
		}
	}

	/// <summary>
	/// The delayed action is disposed after the base cleanup.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		_delayedAction.Dispose();
	}
}
