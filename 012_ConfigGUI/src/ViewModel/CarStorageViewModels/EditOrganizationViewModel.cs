/*
 * Edits one car organization name through a cached copy, with the given organization as the
 * baseline. Save is enabled when the name differs from both the baseline and the last saved
 * result. Save trims leading spaces and asks for confirmation when the exact name is already in
 * the list, unless a back-warning is already set. It then uploads a new organization and pushes it
 * outward, or updates the existing one. UpdateBackWarningText sets a warning when a
 * case-insensitive match exists among the names captured at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.Resources.Dialog;
using JetBrains.Annotations;
using ConfigGUI.Helpers.Wpf;
using TelreRex.Analytics.SDK;
using RendaTra;

namespace ConfigGUI.ViewModel.CarStorageViewModels
{
    public class EditOrganizationViewModel : ViewModelBase, IEditable
    {
        private IHttpCarOrganizationUploader _carOrganizationUploader;
        private CarOrganizationVM _carOrganization;
        private CarOrganizationVM _cachedCarOrganization;
        private bool _alreadyExistsInBase;

        private bool _isAction;
        /// <summary>
        /// Last organization returned by the server; IsDataValid uses it to block saving the same
        /// name twice in a row.
        /// </summary>
        private CarOrganization _lastSavedCarOrganization;



		public EditOrganizationViewModel([CanBeNull] ObservableCollection<CarOrganizationVM> availableOrganizations, [JetBrains.Annotations.NotNull] IHttpCarOrganizationUploader carOrganizationUploader, CarOrganizationVM carOrganizationData, bool alreadyExistsInBase)
        {
            _carOrganizationUploader = carOrganizationUploader ?? throw new ArgumentNullException(nameof(carOrganizationUploader));

            _carOrganization = carOrganizationData;
            _cachedCarOrganization = new CarOrganizationVM(carOrganizationData.GetCarOrganization());
            _alreadyExistsInBase = alreadyExistsInBase;

            WindowTitleText = _alreadyExistsInBase ? "Изменение организации" : "Добавление организации";

            SaveCommand = new RelayCommand(Save, CanSave);
            AvailableOrganizations = availableOrganizations;
            // Names are captured once, so organizations added to the list later are missing from
            // the array that UpdateBackWarningText searches.
            AvailableCarOrganizations = availableOrganizations != null ? availableOrganizations.Select(x => x.Name).ToArray() : Array.Empty<string>();

            // Only the name and the Id are carried into the working copy.
            CachedCarOrganization = new CarOrganizationVM(new CarOrganization
            {
                Name = carOrganizationData.Name
            });
            CachedCarOrganization.SetID(carOrganizationData.Id);

            LastSavedCarOrganization = new CarOrganization();
        }



        [CanBeNull]
        public ObservableCollection<CarOrganizationVM> AvailableOrganizations { get; }



        public string WindowTitleText { get; private set; }
        public string BackWarningText { get; private set; }

        public CarOrganizationVM CachedCarOrganization
        {
            get => _cachedCarOrganization;
            set => RaisePropertyChanged(ref _cachedCarOrganization, value);
        }

        public CarOrganization LastSavedCarOrganization
        {
            get => _lastSavedCarOrganization;
            private set => RaisePropertyChanged(ref _lastSavedCarOrganization, value);
        }

        public IReadOnlyList<string> AvailableCarOrganizations { get; }

        public RelayCommand SaveCommand { get; }
        public ICommand BackCommand { get; set; }

        public Action<CarOrganizationVM> PushOrganizationToCollection { get; set; }


        public bool CanSave()
        {
            return IsDataValid();
        }

        private bool IsDataValid()
        {
            if (_isAction)
                return false;


            if (_cachedCarOrganization.IsEqual(_carOrganization))
                return false;


            // Names are compared exactly, including case.
            if (LastSavedCarOrganization.Name == _cachedCarOrganization.Name)
                return false;

            return true;
        }

        private static async Task<bool> AreYouSureAsync()
        {
	        YesNoSimpleModalDialog yesNoSimpleModalDialog = new YesNoSimpleModalDialog
	        {
		        Title = "СОХРАНЕНИЕ ИЗМЕНЕНИЙ",
		        MainText = "Организация с такими же данными уже присутствует. Сохранить?"
	        };
			// Awaited on the caller's context so the later property and collection updates run
			// on the UI thread.
			bool result = await MaterialDesignDialogHelper.ShowDialog<bool>(yesNoSimpleModalDialog);
			return result;
		}

        private async void Save()
        {
	        _isAction = true;

	        // Only leading spaces are removed: " Acme " becomes "Acme ", and the trailing space
	        // stays.
	        string trimmedTest = CachedCarOrganization.Name.TrimStart(' ');
	        CachedCarOrganization.Name = trimmedTest;

	        // This is an exact, case-sensitive match, whereas UpdateBackWarningText matches
	        // ignoring case.
	        bool exist = AvailableOrganizations != null && AvailableOrganizations.Any(x => x.Name == CachedCarOrganization.Name);

            // A non-empty BackWarningText means the duplicate was already reported, so the dialog
            // is skipped. Declining the dialog cancels the save and clears the busy flag.
            if (exist && string.IsNullOrEmpty(BackWarningText))
            {
	            bool result = await AreYouSureAsync();
	            if (!result)
	            {
		            _isAction = false;
		            return;
	            }
            }

	        if (!_alreadyExistsInBase)
	        {
		        LastSavedCarOrganization = await _carOrganizationUploader.UploadAsync(CachedCarOrganization.GetAddCarOrganization(), cancellationToken: CancellationToken.None);

		        if (LastSavedCarOrganization == null)
		        {
			        _isAction = false;
			        return;
		        }

		        // The response becomes the baseline and is pushed outward. Its Id goes into the
		        // copy so later saves update this record.
		        _carOrganization = new CarOrganizationVM(LastSavedCarOrganization);

		        CachedCarOrganization.SetID(LastSavedCarOrganization.Id);

		        PushOrganizationToCollection(_carOrganization);

		        _alreadyExistsInBase = true;
	        }
	        else
	        {
				// The update uses the Id already held in the copy. A null response leaves the
				// baseline and LastSavedCarOrganization as they were.
				CarOrganization updatedCarOrganization = await _carOrganizationUploader.UpdateAsync(CachedCarOrganization.GetModifyCarOrganization(), cancellationToken: CancellationToken.None);

				if (updatedCarOrganization == null)
				{
					_isAction = false;
					return;
				}

				LastSavedCarOrganization = updatedCarOrganization;
	        }

			_isAction = false;
			

			// Runs only after a successful save.
			_carOrganization.Name = _cachedCarOrganization.Name;

			SaveCommand.RaiseCanExecuteChanged();
        }


        /// <summary>
        /// Ordinal and case-insensitive, so "ACME" and "acme" match.
        /// </summary>
        private static bool IsEqualOrganization(string organizationName1, CarOrganizationVM organization2)
        {
	        return string.Compare(organizationName1, organization2.Name, StringComparison.OrdinalIgnoreCase) == 0;
        }

		/// <summary>
		/// Sets the warning text if any captured name matches the copy's name ignoring case, and
		/// empties it otherwise. An empty warning lets Save show its own confirmation dialog again.
		/// </summary>
		public void UpdateBackWarningText()
        {
	        string foundEqualOrganizationName = AvailableCarOrganizations.FirstOrDefault(x => IsEqualOrganization(x, CachedCarOrganization));

	        if (foundEqualOrganizationName != null)
	        {
		        BackWarningText = "Сохранить изменения перед выходом? Организация с такими данными уже присутствует в базе.";
	        }
	        else
	        {
		        BackWarningText = string.Empty;
	        }
        }
	}
}
