/*
 * Edits a copy of a car owner's names and saves it through the uploader, either creating a new
 * owner or updating an existing one. The constructor copies ownerData into CachedData, so the form
 * edits the copy and UpdateOwnerData writes the names back only after a successful save.
 * _isAction, the original and LastSavedOwner together decide whether SaveCommand is enabled. A
 * case-insensitive name match in AvailableOwners triggers a confirmation before saving.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ConfigGUI.Helpers.Wpf;
using ConfigGUI.Resources.Dialog;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;
using RendaTra;

namespace ConfigGUI.ViewModel.CarStorageViewModels;

internal class EditOwnerViewModel : ViewModelBase, IEditable
{
    private CarOwnerVM _ownerData;
    /// <summary>
    /// Editable copy bound to the form; _ownerData keeps the last saved names until Save succeeds.
    /// </summary>
    private CarOwnerVM _cachedData;
    private bool _alreadyExistsInBase;
    /// <summary>
    /// True while Save is running, which makes CanSave return false so a second save cannot start.
    /// </summary>
    private bool _isAction;
    private CarOwner _lastSavedOwner;

    private IHttpOwnerUploader OwnerUploader { get; }

    public ObservableCollection<CarOwnerVM> AvailableOwners { get; }

    public string WindowTitleText { get; private set; }

    public string BackWarningText { get; private set; }

    public CarOwnerVM CachedData
    {
        get => _cachedData;
        set => RaisePropertyChanged(ref _cachedData, value);
    }

    public CarOwner LastSavedOwner
    {
        get => _lastSavedOwner;
        private set => RaisePropertyChanged(ref _lastSavedOwner, value);
    }

    public RelayCommand SaveCommand { get; }

    public ICommand BackCommand { get; set; }

    public Action<CarOwnerVM> PushOwnerToCollection { get; set; }

    public EditOwnerViewModel(IHttpOwnerUploader ownerUploader, CarOwnerVM ownerData, bool alreadyExistsInBase,
        ObservableCollection<CarOwnerVM> availableOwners)
    {
        // Starts as an empty CarOwner so CanSave has an object to compare names against before any
        // save.
        LastSavedOwner = new CarOwner();
        OwnerUploader = ownerUploader;
        AvailableOwners = availableOwners;
        _ownerData = ownerData;
        _cachedData = new CarOwnerVM(ownerData.GetOwnerInfo());
        _alreadyExistsInBase = alreadyExistsInBase;
        // Picks one of two title texts depending on whether the owner is already in the base.
        WindowTitleText = _alreadyExistsInBase ? "Изменение владельца" : "Добавление владельца";
        SaveCommand = new RelayCommand(Save, CanSave);
    }

    public bool CanSave()
    {
        if (_isAction)
            return false;

        // Saving is refused when the copy matches the original, or when its three names equal the
        // last saved owner's, as they do right after a successful save.
        if (_cachedData.IsEqual(_ownerData))
            return false;

        if (CachedData.LastName == LastSavedOwner.LastName && CachedData.MiddleName == LastSavedOwner.MiddleName &&
            CachedData.FirstName == LastSavedOwner.FirstName)

            return false;

        return true;
    }

    private async void Save()
    {
        _isAction = true;

        var exist =
            AvailableOwners.FirstOrDefault(x => IsEqualOwners(x, CachedData));

        // The confirmation appears only when a matching owner exists and UpdateBackWarningText has
        // left the warning empty; declining clears _isAction and saves nothing.
        if (exist != null && string.IsNullOrEmpty(BackWarningText))
        {
            var result = await AreYouSureAsync();

            if (!result)
            {
                _isAction = false;
                return;
            }
        }

        if (!_alreadyExistsInBase)
        {
            // A null result counts as a failed upload: only _isAction is reset and nothing else
            // changes.
            LastSavedOwner = await OwnerUploader.UploadAsync(CachedData.GetAddCarOwner(), CancellationToken.None);

            if (LastSavedOwner == null)
            {
                _isAction = false;
                return;
            }

            // Rebuilds the original from the stored owner, gives the copy its ID and switches to
            // update mode for later saves; PushOwnerToCollection must be assigned before this
            // runs.
            _ownerData = new CarOwnerVM(LastSavedOwner);
            CachedData.SetID(LastSavedOwner.ID);
            PushOwnerToCollection.Invoke(_ownerData);

            _alreadyExistsInBase = true;
        }
        else
        {
            var updatedOwner =
                await OwnerUploader.UpdateAsync(CachedData.GetModifyCarOwner(), CancellationToken.None);

            if (updatedOwner == null)
            {
                _isAction = false;
                return;
            }

            LastSavedOwner = updatedOwner;
        }

        // After the names are written back, the copy equals the original, so the refreshed command
        // stays disabled until the next edit.
        _isAction = false;
        UpdateOwnerData();
        SaveCommand.RaiseCanExecuteChanged();
    }

    private static async Task<bool> AreYouSureAsync()
    {
        var dialog = new YesNoSimpleModalDialog
        {
            Title = "СОХРАНЕНИЕ ИЗМЕНЕНИЙ",
            MainText = "Персона с такими же данными уже присутствует. Сохранить?"
        };

        // ConfigureAwait(false) affects only this method; Save still resumes on its own captured
        // context.
        var result = await MaterialDesignDialogHelper.ShowDialog<bool>(dialog).ConfigureAwait(false);

        return result;
    }

    public void UpdateBackWarningText()
    {
        var exist =
            AvailableOwners.FirstOrDefault(x => IsEqualOwners(x, CachedData));

        if (exist != null)
        {
            BackWarningText =
                "Сохранить изменения перед выходом? Персона с такими данными уже присутствует в базе.";
        }
        else
        {
            BackWarningText = string.Empty;
        }
    }

    private static bool IsEqualOwners(CarOwnerVM owner1, CarOwnerVM owner2)
    {
        // Names compare case-insensitively, so "anna" matches "ANNA", and two null middle names
        // also count as equal. A blank first or last name in owner2 never matches.
        return string.Compare(owner1.FirstName, owner2.FirstName, StringComparison.OrdinalIgnoreCase) == 0 &&
               string.Compare(owner1.MiddleName, owner2.MiddleName, StringComparison.OrdinalIgnoreCase) == 0 &&
               string.Compare(owner1.LastName, owner2.LastName, StringComparison.OrdinalIgnoreCase) == 0 &&
               !string.IsNullOrWhiteSpace(owner2.FirstName) && !string.IsNullOrWhiteSpace(owner2.LastName);
    }

    private void UpdateOwnerData()
    {
        // Copies only the three names; the ID was already set when _ownerData was rebuilt after
        // creation.
        _ownerData.FirstName = _cachedData.FirstName;
        _ownerData.MiddleName = _cachedData.MiddleName;
        _ownerData.LastName = _cachedData.LastName;
    }
}
