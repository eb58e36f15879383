/*
 * Edits one car record through a cached working copy: the constructor clones the given car, and
 * the OnPropertyChanged override mirrors each form property into the copy. The original stays as
 * the baseline for change detection. Save is enabled only when the copy differs from the baseline,
 * no other car shares its number and country, and no request is running. A save either uploads a
 * new car and switches to update mode, or sends an update. On success the baseline takes the
 * copy's values and a fresh copy is cloned. Nested editors create owners, organizations and
 * models, which are pushed outward and then selected here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Data;
using System.Windows.Input;
using ConfigGUI.ViewModel.Base;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;
using RendaTra;

namespace ConfigGUI.ViewModel.CarStorageViewModels;

internal class EditCarViewModel: ViewModelBase, IEditable
{
	/// <summary>
	/// The constructor replaces this list with the caller's car collection, and CheckNumberExisting
	/// searches that collection for duplicate numbers.
	/// </summary>
	private ObservableCollection<CarDataVM> _availableCars = new ObservableCollection<CarDataVM>();
	/// <summary>
	/// Baseline that the working copy is compared with in IsDataChanged; only Save replaces or
	/// updates it.
	/// </summary>
	private CarDataVM _carData;
	/// <summary>
	/// Working copy that every edit writes into, and the data that is uploaded or updated.
	/// </summary>
	private CarDataVM _cachedData;
	/// <summary>
	/// Chooses upload versus update in Save. It becomes true after the first successful upload, so
	/// a second save updates the same record.
	/// </summary>
	private bool _alreadyExistsInBase;
	private bool _doesNumberAlreadyExistInBase;
	private CarOwnerVM _selectedOwner;
	private CarOrganizationVM _selectedOrganization;
	private CarModelVM _selectedModel;
	private CarColorVM _selectedColor;

	/// <summary>
	/// True while a save request is pending. IsDataValid returns false meanwhile, so the save
	/// command cannot start a second request.
	/// </summary>
	private bool _isAction;

	private EditOwnerViewModel _editOwnerVm;
	private EditOrganizationViewModel _editOrganizationViewModel;
	private EditModelViewModel _editModelVm;
	private string _number;
	private Country _country;
	private string _comment;

	private IHttpCarUploader CarUploader { get; }

	private IHttpOwnerUploader OwnerUploader { get; }
	private IHttpCarOrganizationUploader OrganizationUploader { get; }
	private IHttpModelUploader ModelUploader { get; }

	public EditOrganizationViewModel EditOrganizationViewModel
	{
		get => _editOrganizationViewModel;
		private set => RaisePropertyChanged(ref _editOrganizationViewModel, value);
	}

	public EditModelViewModel EditModelVm
	{
		get => _editModelVm;
		private set => RaisePropertyChanged(ref _editModelVm, value);
	}

	public bool DoesNumberAlreadyExistInBase
	{
		get => _doesNumberAlreadyExistInBase;
		private set => RaisePropertyChanged(ref _doesNumberAlreadyExistInBase, value);
	}

	public EditOwnerViewModel EditOwnerVm
	{
		get => _editOwnerVm;
		private set => RaisePropertyChanged(ref _editOwnerVm, value);
	}

	public ObservableCollection<CarOwnerVM> AvailableOwners { get; }

	public ObservableCollection<CarOrganizationVM> AvailableOrganization { get; }

	public ObservableCollection<CarModelVM> AvailableBrandModels { get; }

	public ObservableCollection<CheckableCarGroup> AvailableGroups { get; }

	public ObservableCollection<CarColorVM> AvailableColors { get; }

	public string WindowTitleText { get; private set; }

	public string BackWarningText { get; private set; }

	public CarDataVM CachedData
	{
		get => _cachedData;
		set => RaisePropertyChanged(ref _cachedData, value);
	}

	public CarOwnerVM SelectedOwner
	{
		get => _selectedOwner;
		set => RaisePropertyChanged(ref _selectedOwner, value);
	}

	public CarOrganizationVM SelectedOrganization
	{
		get => _selectedOrganization;
		set => RaisePropertyChanged(ref _selectedOrganization, value);
	}

	public CarModelVM SelectedModel
	{
		get => _selectedModel;
		set => RaisePropertyChanged(ref _selectedModel, value);
	}

	public CarColorVM SelectedColor
	{
		get => _selectedColor;
		set => RaisePropertyChanged(ref _selectedColor, value);
	}

	public string Number
	{
		get => _number;
		set => RaisePropertyChanged(ref _number, value);
	}

	public Country Country
	{
		get => _country;
		set => this.RaisePropertyChanged<Country>(ref _country, value);
	}

	public string Comment
	{
		get => _comment;
		set => this.RaisePropertyChanged<string>(ref _comment, value);
	}

	public RelayCommand SaveCommand { get; }
	public ICommand BackCommand { get; set; }

	/// <summary>
	/// Save calls this without a null check after a successful upload of a new car, so it must be
	/// set before a new car is saved.
	/// </summary>
	public Action<CarDataVM> PushCarToCollection { get; set; }
	/// <summary>
	/// The nested owner editor's callback forwards to this and then looks the owner up in
	/// AvailableOwners by ID, so this is expected to add the owner there.
	/// </summary>
	public Action<CarOwnerVM> PushOwnerToCollection { get; set; }
	public Action<CarOrganizationVM> PushOrganizationToCollection { get; set; }
	public Action<CarModelVM> PushModelToCollection { get; set; }

	public RelayCommand<CheckableCarGroup> AddGroupCommand { get; }
	public RelayCommand DeselectOwnerCommand { get; }
	public RelayCommand DeselectOrganizationCommand { get; }
	public RelayCommand DeselectBrandModelCommand { get; }
	public RelayCommand DeselectColorCommand { get; }

	public CollectionView OwnerListView { get; }
	public CollectionView OrganizationListView { get; }
	public CollectionView ModelListView { get; }

	public ICommand AddOwnerCommand { get; }
	public ICommand AddOrganizationCommand { get; }
	public ICommand AddModelCommand { get; }

	public EditCarViewModel([JetBrains.Annotations.NotNull] IHttpCarUploader carUploader, [JetBrains.Annotations.NotNull] IHttpOwnerUploader ownerUploader, [JetBrains.Annotations.NotNull] IHttpCarOrganizationUploader organizationUploader, [JetBrains.Annotations.NotNull] IHttpModelUploader modelUploader, CarDataVM carData, bool alreadyExistsInBase, ObservableCollection<CarDataVM> cars, ObservableCollection<CarOwnerVM> owners, ObservableCollection<CarOrganizationVM> organizations, ObservableCollection<CarModelVM> brandModels, ObservableCollection<CarGroupVM> groups, ObservableCollection<CarColorVM> colors)
	{
		CarUploader = carUploader ?? throw new ArgumentNullException(nameof(carUploader));
		OwnerUploader = ownerUploader ?? throw new ArgumentNullException(nameof(ownerUploader));
		OrganizationUploader = organizationUploader ?? throw new ArgumentNullException(nameof(organizationUploader));
		ModelUploader = modelUploader ?? throw new ArgumentNullException(nameof(modelUploader));

		_carData = carData;
		// The working copy is a separate object built from the car's properties, so edits go into
		// it rather than into carData until a save succeeds.
		_cachedData = new CarDataVM(carData.GetCarProperties());
		_alreadyExistsInBase = alreadyExistsInBase;

		WindowTitleText = _alreadyExistsInBase ? "Изменение данных авто" : "Добавление авто";

		SaveCommand = new RelayCommand(Save, CanSave);

		AddGroupCommand = new RelayCommand<CheckableCarGroup>(AddGroup);

		DeselectOwnerCommand = new RelayCommand(DeselectOwner);
		DeselectOrganizationCommand = new RelayCommand(DeselectOrganization);
		DeselectBrandModelCommand = new RelayCommand(DeselectBrandModel);
		DeselectColorCommand = new RelayCommand(DeselectColor);

		AddOwnerCommand = new RelayCommand(AddOwner);
		AddOrganizationCommand = new RelayCommand(AddOrganization);
		AddModelCommand = new RelayCommand(AddModel);

		AvailableOwners = owners;
		AvailableOrganization = organizations;
		AvailableBrandModels = brandModels;
		AvailableColors = colors;

		// Sorting is set on the collections' default views, so it applies to controls bound to
		// these same collections. Models sort by brand, then by model name; owners by last, first
		// and middle name.
		ModelListView = (CollectionView)CollectionViewSource.GetDefaultView(AvailableBrandModels);
		ModelListView.SortDescriptions.Add(new SortDescription(nameof(CarModelVM.Brand), ListSortDirection.Ascending));
		ModelListView.SortDescriptions.Add(new SortDescription(nameof(CarModelVM.Model), ListSortDirection.Ascending));

		OwnerListView = (CollectionView)CollectionViewSource.GetDefaultView(AvailableOwners);
		OwnerListView.SortDescriptions.Add(new SortDescription(nameof(CarOwnerVM.LastName), ListSortDirection.Ascending));
		OwnerListView.SortDescriptions.Add(new SortDescription(nameof(CarOwnerVM.FirstName), ListSortDirection.Ascending));
		OwnerListView.SortDescriptions.Add(new SortDescription(nameof(CarOwnerVM.MiddleName), ListSortDirection.Ascending));

		OrganizationListView = (CollectionView)CollectionViewSource.GetDefaultView(AvailableOrganization);
		OrganizationListView.SortDescriptions.Add(new SortDescription(nameof(CarOrganizationVM.Name), ListSortDirection.Ascending));

		_availableCars = cars;

		// Each group starts unchecked, and CheckGroups then ticks those the car already belongs
		// to, matched by ID.
		List<CheckableCarGroup> checkableGroups = groups.Select(x => new CheckableCarGroup(x, false)).ToList();

		CheckGroups(checkableGroups);

		AvailableGroups = new ObservableCollection<CheckableCarGroup>(checkableGroups);

		// Selections are restored by matching IDs against the available lists, and an ID that is
		// not in a list yields null. These setters go through OnPropertyChanged, which writes into
		// _cachedData, so the copy must be assigned before this point.
		if (_cachedData.BrandModel != null)
			SelectedModel = AvailableBrandModels.FirstOrDefault(x => x.ID == _cachedData.BrandModel.ID);

		if (_cachedData.CarColor != null && AvailableColors != null)
			SelectedColor = AvailableColors.FirstOrDefault(x => x.ID == _cachedData.CarColor.ID);

		if (_cachedData.CarOwner != null)
			SelectedOwner = AvailableOwners.FirstOrDefault(x => x.ID == _cachedData.CarOwner.ID);

		if (_cachedData.CarOrganization != null)
			SelectedOrganization = AvailableOrganization.FirstOrDefault(x => x.Id == _cachedData.CarOrganization.Id);

		DoesNumberAlreadyExistInBase = false;

		// Setting Number and Country triggers CheckNumberExisting through OnPropertyChanged, and
		// that check reads _availableCars, so the field must be assigned above.
		Number = _cachedData.CarNumber.Number;
		Country = _cachedData.CarNumber.Country;

		Comment = _cachedData.Comment;
	}

	private void AddOwner()
	{
		// The nested editor gets the owner list so it can see existing owners. Its BackCommand
		// disposes it and sets EditOwnerVm back to null.
		EditOwnerVm = new EditOwnerViewModel(OwnerUploader, new CarOwnerVM(), false, AvailableOwners);
		EditOwnerVm.BackCommand = new RelayCommand(() =>
		{
			EditOwnerVm.Dispose();
			EditOwnerVm = null;
		});

		EditOwnerVm.PushOwnerToCollection = (owner) =>
		{
			PushOwnerToCollection(owner);

			// This runs after the outer callback. The lookup by ID picks the matching instance
			// from AvailableOwners, or null if the callback did not add it.
			SelectedOwner = AvailableOwners.FirstOrDefault(x => x.ID == owner.ID);
		};
	}

	private void AddOrganization()
	{
		EditOrganizationViewModel = new EditOrganizationViewModel(AvailableOrganization, OrganizationUploader, new CarOrganizationVM(), false);
		EditOrganizationViewModel.BackCommand = new RelayCommand(() =>
		{
			EditOrganizationViewModel.Dispose();
			EditOrganizationViewModel = null;
		});

		EditOrganizationViewModel.PushOrganizationToCollection = (organization) =>
		{
			PushOrganizationToCollection(organization);

			// Same pattern as for owners: the organization is selected by Id after the outer
			// callback has run.
			SelectedOrganization = AvailableOrganization.FirstOrDefault(x => x.Id == organization.Id);
		};
	}

	private void AddModel()
	{
		EditModelVm = new EditModelViewModel(AvailableBrandModels, ModelUploader, new CarModelVM(), false);
		EditModelVm.BackCommand = new RelayCommand(() =>
		{
			EditModelVm.Dispose();
			EditModelVm = null;
		});

		EditModelVm.PushModelToCollection = (model) =>
		{
			PushModelToCollection(model);

			// Same pattern again: the model is selected by ID from AvailableBrandModels after the
			// outer callback.
			SelectedModel = AvailableBrandModels.FirstOrDefault(x => x.ID == model.ID);
		};
	}

	/// <summary>
	/// Keeps the working copy in step with the form by converting each bound property into its
	/// domain form and storing it in _cachedData. A cleared owner, organization or model becomes an
	/// empty object rather than null, while a cleared color is stored as null.
	/// </summary>
	protected override void OnPropertyChanged(string propertyName = null)
	{
		base.OnPropertyChanged(propertyName);

		if (propertyName == nameof(SelectedModel))
		{
			if (SelectedModel != null)
				_cachedData.BrandModel = SelectedModel.GetBrandInfo();
			else
				_cachedData.BrandModel = new CarBrandModel();
		}

		if (propertyName == nameof(SelectedOwner))
		{
			if (SelectedOwner != null)
				_cachedData.CarOwner = SelectedOwner.GetOwnerInfo();
			else
				_cachedData.CarOwner = new CarOwner();
		}

		if (propertyName == nameof(SelectedOrganization))
		{
			if (SelectedOrganization != null)
				_cachedData.CarOrganization = SelectedOrganization.GetCarOrganization();
			else
				_cachedData.CarOrganization = new CarOrganization();
		}

		if (propertyName == nameof(SelectedColor))
			_cachedData.CarColor = SelectedColor;

		// Number and country together form the duplicate key, so a change to either one re-runs
		// the check.
		if (propertyName == nameof(Number))
		{
			CachedData.CarNumber.SetNumber(Number);

			CheckNumberExisting();
		}

		if (propertyName == nameof(Country))
		{
			CachedData.CarNumber.SetCountry(Country);

			CheckNumberExisting();
		}

		if (propertyName == nameof(Comment))
		{
			CachedData.Comment = Comment;
		}
	}

	/// <summary>
	/// The car being edited is excluded by ID, so keeping its own number is no conflict. Example:
	/// car 1 has number A in country X and car 2 has B in X. Editing car 1 with A/X finds only car
	/// 2 and gives false; typing B/X gives true and disables saving.
	/// </summary>
	private void CheckNumberExisting()
	{
		DoesNumberAlreadyExistInBase = _availableCars.Where(x => x.ID != CachedData.ID).Select(x => x.CarNumber).Any(x => x.Country == Country && x.Number == Number);
	}

	/// <summary>
	/// Reads the original _carData, not the copy, so the check marks show the car's groups as they
	/// were before editing.
	/// </summary>
	private void CheckGroups(List<CheckableCarGroup> checkableGroups)
	{
		foreach (CheckableCarGroup checkableGroup in checkableGroups)
		{
			if (checkableGroup.CarGroup != null && _carData.Groups.Select(x => x.ID).Contains(checkableGroup.CarGroup.ID))
			{
				checkableGroup.IsChecked = true;
			}
		}
	}

	/// <summary>
	/// Compares the working copy with the baseline through IsEqual; unchanged data keeps Save
	/// disabled.
	/// </summary>
	private bool IsDataChanged()
	{
		if (_cachedData.IsEqual(_carData))
			return false;

		return true;
	}

	public bool CanSave()
	{
		return IsDataValid();
	}

	/// <summary>
	/// Checks run in order: the busy flag, then the duplicate number, then a missing number, and
	/// last the full comparison.
	/// </summary>
	private bool IsDataValid()
	{
		if (_isAction)
			return false;

		if (DoesNumberAlreadyExistInBase)
			return false;

		if (_cachedData.CarNumber == null)
			return false;

		return IsDataChanged();
	}

	/// <summary>
	/// async void means exceptions from the uploader are not returned to any caller.
	/// ConfigureAwait(true) resumes on the captured context, so the updates after each await run
	/// there.
	/// </summary>
	private async void Save()
	{
		_isAction = true;

		if (!_alreadyExistsInBase)
		{
			GetCarProperties addedCar = await CarUploader.UploadAsync(CachedData.GetCarAddInfo(), cancellationToken: CancellationToken.None).ConfigureAwait(true);

			if (addedCar == null)
			{
				_isAction = false;
				return;
			}

			// The server response becomes the new baseline. Its ID goes into the copy so later
			// saves update this record and CheckNumberExisting excludes it.
			_carData = new CarDataVM(addedCar);

			CachedData.SetID(addedCar.ID);

			PushCarToCollection(_carData);

			_alreadyExistsInBase = true;
		}
		else
		{
			// A null result means the update failed; the original stays as before so the user can
			// retry.
			GetCarProperties response = await CarUploader.UpdateAsync(CachedData.GetCarEditInfo(), cancellationToken: CancellationToken.None).ConfigureAwait(true);

			if (response == null)
			{
				_isAction = false;
				return;
			}
		}

		_isAction = false;

		// Copies the edited fields into the baseline, so for a new car the instance pushed into
		// the collection gets them. A fresh copy is then cloned, so IsDataChanged stays false
		// until the next edit.
		UpdateCarData();

		CachedData = new CarDataVM(_carData.GetCarProperties());

		// Re-queries CanSave now that _isAction is cleared and the copy equals the baseline.
		SaveCommand.RaiseCanExecuteChanged();
	}

	private void UpdateCarData()
	{
		// Each field the form can edit is copied; the baseline's ID is left as it is.
		_carData.CarNumber = _cachedData.CarNumber;

		_carData.CarOwner = _cachedData.CarOwner;
		_carData.CarOrganization = _cachedData.CarOrganization;
		_carData.BrandModel = _cachedData.BrandModel;
		_carData.CarColor = _cachedData.CarColor;

		_carData.Groups = _cachedData.Groups;

		_carData.Comment = _cachedData.Comment;
	}

	/// <summary>
	/// Toggles membership according to the group's current check mark. A checked group is removed
	/// from the copy by ID and an unchecked one is added; the mark then flips, so the next click
	/// reverses it.
	/// </summary>
	private void AddGroup(CheckableCarGroup addedCarGroup)
	{
		if (addedCarGroup.IsChecked)
		{
			//delete
			CachedData.Groups.Remove(CachedData.Groups.FirstOrDefault(x => x.ID == addedCarGroup.CarGroup.ID));
			addedCarGroup.IsChecked = false;
		}
		else
		{
			//add
			CachedData.Groups.Add(addedCarGroup.CarGroup);

			addedCarGroup.IsChecked = true;
		}

		// Group edits raise no property change, so the save command is re-queried here.
		SaveCommand.RaiseCanExecuteChanged();
	}

	/// <summary>
	/// Each Deselect command clears one selection, and OnPropertyChanged then resets the matching
	/// part of the working copy.
	/// </summary>
	private void DeselectOwner()
	{
		SelectedOwner = null;
	}

	private void DeselectOrganization()
	{
		SelectedOrganization = null;
	}

	private void DeselectBrandModel()
	{
		SelectedModel = null;
	}

	private void DeselectColor()
	{
		SelectedColor = null;
	}
}
