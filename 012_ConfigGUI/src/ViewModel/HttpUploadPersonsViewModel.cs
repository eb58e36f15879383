using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using ConfigGUI.ViewModel.Base;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel;

/// <summary>
/// ViewModel для окна загрузки лиц в сервер по http.
/// Содержит все необходимые данные и методы для загрузки лиц.
/// </summary>
public class HttpUploadPersonsViewModel : ViewModelBase
{
	private ObservableCollection<UploadingPersonVM> _uploadingPersonsVM;
	private bool _isReportShow;
	private bool _isUploadSuccess;
	private int _uploadedNumber;
	private int _totalNumber;
	/// <summary>
	/// One token source serves the whole lifetime of the view model. After Cancel, any later
	/// StartUploadingAsync run stops at its first check and marks every person Cancelled.
	/// </summary>
	private readonly CancellationTokenSource _tokenSource = new();
	private ObservableCollection<PersonDataVM> _existPersons;

	/// <summary>
	/// Список лиц, которые необходимо загрузить
	/// </summary>
	public ObservableCollection<UploadingPersonVM> UploadingPersonsVM
	{
		get => _uploadingPersonsVM;
		set => RaisePropertyChanged(ref _uploadingPersonsVM, value);
	}

	/// <summary>
	/// Флаг отображения результата загрузки лиц
	/// </summary>
	public bool IsReportShow
	{
		get => _isReportShow;
		set => RaisePropertyChanged(ref _isReportShow, value);
	}

	/// <summary>
	/// Флаг, успешно ли прошла загрузка лиц
	/// </summary>
	public bool IsUploadSuccess
	{
		get => _isUploadSuccess;
		set => RaisePropertyChanged(ref _isUploadSuccess, value);
	}

	/// <summary>
	/// Количество успешно загруженных лиц
	/// </summary>
	public int UploadedNumber
	{
		get => _uploadedNumber;
		set => RaisePropertyChanged(ref _uploadedNumber, value);
	}

	/// <summary>
	/// Всего лиц для загрузки
	/// </summary>
	public int TotalNumber
	{
		get => _totalNumber;
		set => RaisePropertyChanged(ref _totalNumber, value);
	}

	/// <summary>
	/// Список всех загруженных лиц
	/// </summary>
	private ObservableCollection<PersonDataVM> ExistPersons
	{
		get => _existPersons;
		set => RaisePropertyChanged(ref _existPersons, value);
	}

	/// <summary>
	/// Список доступных групп
	/// </summary>
	[NotNull]
	private ObservableCollection<PersonGroupListVM> AvailableGroups { get; }

	/// <summary>
	/// Событие изменения статуса завершения загрузки лиц
	/// </summary>
	public event EventHandler<bool> IsCompletedChanged;

	/// <summary>
	/// Событие изменения статуса загрузки лиц
	/// </summary>
	public event EventHandler<bool> IsUploadingChanged;

	/// <summary>
	/// Инициализация UploadPersonsViewModel
	/// </summary>
	/// <param name="httpPersonUploader">http-сервис api по управлению лицами</param>
	/// <param name="uploadingPersonsVm">список лиц для загрузки</param>
	/// <param name="persons">список загруженных лиц</param>
	/// <param name="groups">список доступных групп</param>
	public HttpUploadPersonsViewModel([NotNull] IPersonUploader httpPersonUploader,
		[NotNull] Collection<UploadingPersonVM> uploadingPersonsVm, [NotNull] ObservableCollection<PersonDataVM> persons,
		[NotNull] ObservableCollection<PersonGroupListVM> groups)
	{
		HttpPersonUploader = httpPersonUploader ?? throw new ArgumentNullException(nameof(httpPersonUploader));
		ExistPersons = persons ?? throw new ArgumentNullException(nameof(persons));
		AvailableGroups = groups ?? throw new ArgumentNullException(nameof(groups));

		// The rows are copied into a new collection, because failed rows are reordered during
		// upload and the caller's collection must not change.
		UploadingPersonsVM = new ObservableCollection<UploadingPersonVM>(uploadingPersonsVm);
	}

	/// <summary>
	/// Вызов события <see cref="IsCompletedChanged"/>
	/// </summary>
	/// <param name="value">статус завершения загрузки лиц</param>
	private void OnCompletedChangedChanged(bool value)
	{
		IsCompletedChanged?.Invoke(this, value);
	}

	/// <summary>
	/// Вызов события <see cref="IsUploadingChanged"/>
	/// </summary>
	/// <param name="value">статус загрузки лиц</param>
	private void OnUploadingChangedChanged(bool value)
	{
		IsUploadingChanged?.Invoke(this, value);
	}

	/// <summary>
	/// Начинает процесс загрузки лиц в сервер аналитики
	/// </summary>
	public async void StartUploadingAsync()
	{
		OnCompletedChangedChanged(false);
		OnUploadingChangedChanged(true);

		foreach (var personVm in UploadingPersonsVM)
		{
			// Every row starts as Wait, so the catch block can tell unprocessed rows apart and
			// mark them Cancelled.
			personVm.Status = StatusFactory.WaitStatus;
		}

		var token = _tokenSource.Token;

		try
		{
			// An index loop is used because rows are removed and reinserted during iteration,
			// which would break a foreach. A failed row is reinserted at or before i, so the next
			// index is always the next unprocessed row.
			for (var i = 0; i < UploadingPersonsVM.Count; i++)
			{
				token.ThrowIfCancellationRequested();

				var personVm = UploadingPersonsVM[i];
				personVm.Status = StatusFactory.ProcessStatus;

				var person = personVm.GetPersonData();

				// If a photo file cannot be read, the exception ends the whole loop, and every
				// remaining Wait or Process row becomes Cancelled.
				LoadPhoto(person, personVm.FileSource);

				//Не бросает исключений
				personVm.Status = await HttpPersonUploader.UploadAsync(person, token).ConfigureAwait(true);

				// The photo bytes are released as soon as the upload returns, so only one photo is
				// held in memory at a time.
				person.Photo = null;

				if (personVm.Status is FailStatus)
				{
					// A failure caused by cancellation ends the loop without an exception. The
					// catch block is skipped, and the remaining rows keep their Wait status in the
					// report.
					if (token.IsCancellationRequested)
					{
						break;
					}

					UploadingPersonsVM.Remove(personVm);

					//Перемещение сбойных лиц наверх
					var lastFail = UploadingPersonsVM.LastOrDefault(x => x.Status is FailStatus);
					var newIndex = lastFail is null ? 0 : UploadingPersonsVM.IndexOf(lastFail) + 1;

					UploadingPersonsVM.Insert(newIndex, personVm);
				}

				if (personVm.Status is SuccessStatus successPerson)
				{
					// The photo is dropped from the returned person before it is wrapped for the
					// existing-persons list.
					successPerson.AddedPerson.Photo = null;
					var newPersonVm = new PersonDataVM(successPerson.AddedPerson, AvailableGroups, withPhoto: false);
					ExistPersons.Add(newPersonVm);
				}
			}
		}
		catch (Exception)
		{
			foreach (var personVm in UploadingPersonsVM)
			{
				if (personVm.Status is WaitStatus or ProcessStatus)
				{
					personVm.Status = StatusFactory.CancelledStatus;
				}
			}
		}
		finally
		{
			OnUploadingChangedChanged(false);
			OnCompletedChangedChanged(true);

			ShowReport();
		}
	}

	/// <summary>
	/// Загрузка фотографии
	/// </summary>
	/// <param name="person">данные о человеке</param>
	/// <param name="path">путь к фотографии</param>
	private static void LoadPhoto(PersonData person, string path)
	{
		var bytes = File.ReadAllBytes(path);
		person.Photo = bytes;
	}

	/// <summary>
	/// Отображает результат загрузки лиц
	/// </summary>
	private void ShowReport()
	{
		// The total includes failed and cancelled rows. IsUploadSuccess is true only if every row
		// succeeded, and it is also true for an empty list (0 == 0).
		TotalNumber = UploadingPersonsVM.Count;
		UploadedNumber = UploadingPersonsVM.Select(x => x.Status)
			.OfType<SuccessStatus>()
			.Count();

		IsUploadSuccess = TotalNumber == UploadedNumber;
		IsReportShow = true;
	}

	/// <summary>
	/// Прерывает процесс загрузки лиц
	/// </summary>
	public void Cancel()
	{
		// The same token is passed to UploadAsync, so an upload that is in flight is also asked to
		// stop.
		_tokenSource.Cancel();
	}

	/// <summary>
	/// Api по загрузке лиц
	/// </summary>
	private IPersonUploader HttpPersonUploader { get; }
}
