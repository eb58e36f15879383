/*
 * Edits one brand/model pair through a cached copy, with the given model as the baseline. Save is
 * enabled when the copy differs from the baseline, has a brand, and is not the pair just saved. A
 * pair already in the available list is not sent. A new pair is uploaded, pushed outward through
 * PushModelToCollection, and the editor switches to update mode; an existing pair is updated.
 * Success copies brand and model into the baseline.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using ConfigGUI.ViewModel.Base;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;
using RendaTra;

namespace ConfigGUI.ViewModel.CarStorageViewModels;

internal class EditModelViewModel: ViewModelBase, IEditable
{

	private IHttpModelUploader _modelUploader;
	private CarModelVM _carModel;
	private CarModelVM _cachedModel;
	private bool _alreadyExistsInBase;
	private bool _isAction;
	/// <summary>
	/// Last pair returned by the server. It starts empty and blocks saving the same brand and model
	/// again right after a save.
	/// </summary>
	private CarBrandModel _lastSavedModel;

	[CanBeNull]
	public ObservableCollection<CarModelVM> AvailableModels { get; }

	public string WindowTitleText { get; private set; }
	public string BackWarningText { get; private set; }

	public CarModelVM CachedModel
	{
		get => _cachedModel;
		set => RaisePropertyChanged(ref _cachedModel, value);
	}

	public CarBrandModel LastSavedModel
	{
		get => _lastSavedModel;
		private set => RaisePropertyChanged(ref _lastSavedModel, value);
	}

	public IReadOnlyList<string> AvailableBrands { get; }

	public RelayCommand SaveCommand { get; }
	public ICommand BackCommand { get; set; }

	public Action<CarModelVM> PushModelToCollection { get; set; }

	public EditModelViewModel([CanBeNull] ObservableCollection<CarModelVM> availableModels, [JetBrains.Annotations.NotNull] IHttpModelUploader modelUploader, CarModelVM modelData, bool alreadyExistsInBase)
	{
		_modelUploader = modelUploader ?? throw new ArgumentNullException(nameof(modelUploader));

		_carModel = modelData;
		_cachedModel = new CarModelVM(modelData.GetBrandInfo());
		_alreadyExistsInBase = alreadyExistsInBase;

		WindowTitleText = _alreadyExistsInBase ? "Изменение модели авто" : "Добавление модели авто";

		SaveCommand = new RelayCommand(Save, CanSave);
		AvailableModels = availableModels;
		// Distinct, non-blank brand names from the list. For example, models A/x, A/y and blank/z
		// give just A. Without a list the result is empty.
		AvailableBrands = availableModels != null ? availableModels.GroupBy(x => x.Brand).Where(x => !string.IsNullOrWhiteSpace(x.Key)).Select(x => x.Key).ToList() : new List<string>();

		// The working copy carries brand, model and ID, so an update targets the same record.
		CachedModel = new CarModelVM(new CarBrandModel
		{
			Brand = modelData.Brand,
			Model = modelData.Model
		});
		CachedModel.SetID(modelData.ID);

		LastSavedModel = new CarBrandModel();
	}

	public bool CanSave()
	{
		return IsDataValid();
	}

	private bool IsDataValid()
	{
		if (_isAction)
			return false;

		// A blank brand blocks saving even when the model name changed; an empty model name is
		// allowed.
		if (_cachedModel.IsEqual(_carModel) || string.IsNullOrEmpty(_cachedModel.Brand))
			return false;


		if (LastSavedModel.Brand == _cachedModel.Brand && LastSavedModel.Model == _cachedModel.Model)
			return false;

		return true;
	}

	private async void Save()
	{
		_isAction = true;

		// If the pair already exists in the list, no request is sent and the original is left as
		// it was.
		bool exists = AvailableModels != null && AvailableModels.Any(x => x.Brand == CachedModel.Brand && x.Model == CachedModel.Model);

		if (!exists)
		{
			if (!_alreadyExistsInBase)
			{
				// A failed request returns null, which is not stored, so LastSavedModel is never null.
				CarBrandModel uploaded = await _modelUploader.UploadAsync(CachedModel.GetAddCarModel(), cancellationToken: CancellationToken.None).ConfigureAwait(true);

				if (uploaded == null)
				{
					_isAction = false;
					return;
				}

				LastSavedModel = uploaded;
				// The response becomes the baseline and is pushed outward, so UpdateBrandData
				// later writes into that pushed instance.
				_carModel = new CarModelVM(LastSavedModel);

				CachedModel.SetID(LastSavedModel.ID);

				PushModelToCollection(_carModel);

				_alreadyExistsInBase = true;
			}
			else
			{
				// A failed update keeps LastSavedModel and leaves the original model unchanged.
				CarBrandModel updated = await _modelUploader.UpdateAsync(CachedModel.GetModifyCarBrandModel(), cancellationToken: CancellationToken.None).ConfigureAwait(true);

				if (updated == null)
				{
					_isAction = false;
					return;
				}

				LastSavedModel = updated;
			}
		}
		else
		{
			_isAction = false;
			return;
		}
		

		_isAction = false;

		// Reached only after a successful upload or update.
		UpdateBrandData();

		SaveCommand.RaiseCanExecuteChanged();
	}

	private void UpdateBrandData()
	{
		_carModel.Brand = _cachedModel.Brand;
		_carModel.Model = _cachedModel.Model;
	}
}
