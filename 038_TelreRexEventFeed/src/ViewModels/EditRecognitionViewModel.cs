/*
 * Lets a user reassign the person recognized on a face-detected event and change its mask
 * attribute, as a dialog view model. On initialization it checks whether the recognizer supports
 * attribute edits, loads the person and group lists, and then preselects a person. That person is
 * the event's current one, or else the best match from a similarity search over widening time
 * windows. A filtered, sorted view over the persons is refreshed after a 400 ms delay whenever the
 * name or group filter changes. Saving sends a recognition edit and an attribute edit, updates the
 * event view model and closes; closing disposes the shared lifetime and the delayed action.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using Catel.Data;
using Catel.IoC;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;

namespace TelreRex.EventFeed.ViewModels
{
	public class EditRecognitionViewModel : HeaderedDialogViewModel
	{
		/// <summary>
		/// Only the space character separates filter words in FilteringName, so a tab stays part of
		/// a word.
		/// </summary>
		private static readonly char[] Space = " ".ToCharArray();

		[Model(SupportIEditableObject = false)]
		public FaceDetectedEventViewModel Event
		{
			get { return GetValue<FaceDetectedEventViewModel>(EventProperty); }
			private set { SetValue(EventProperty, value); }
		}

		public bool IsFinding
		{
			get { return GetValue<bool>(IsFindingProperty); }
			private set { SetValue(IsFindingProperty, value); }
		}

		public ObservableCollection<PersonInfoViewModel> AllPersons
		{
			get { return GetValue<ObservableCollection<PersonInfoViewModel>>(AllPersonsProperty); }
			private set { SetValue(AllPersonsProperty, value); }
		}

		public PersonInfoViewModel SelectedPerson
		{
			get { return GetValue<PersonInfoViewModel>(SelectedPersonProperty); }
			set { SetValue(SelectedPersonProperty, value); }
		}

		public string Error
		{
			get { return GetValue<string>(ErrorProperty); }
			private set { SetValue(ErrorProperty, value); }
		}

		public string FilterText
		{
			get { return GetValue<string>(FilterTextProperty); }
			set { SetValue(FilterTextProperty, value); }
		}

		public GroupList FilterGroup
		{
			get { return GetValue<GroupList>(FilterGroupProperty); }
			set { SetValue(FilterGroupProperty, value); }
		}

		public ObservableCollection<GroupList> Groups
		{
			get { return GetValue<ObservableCollection<GroupList>>(GroupsProperty); }
			private set { SetValue(GroupsProperty, value); }
		}

		public CollectionView GroupsView
		{
			get { return GetValue<CollectionView>(GroupsViewProperty); }
			private set { SetValue(GroupsViewProperty, value); }
		}

		public CollectionView PersonsView
		{
			get { return GetValue<CollectionView>(PersonsViewProperty); }
			private set { SetValue(PersonsViewProperty, value); }
		}

		/// <summary>
		/// Nullable so that an event with no attributes starts with no mask value rather than
		/// false.
		/// </summary>
		public bool? HasMask
		{
			get { return GetValue<bool?>(HasMaskProperty); }
			set { SetValue(HasMaskProperty, value); }
		}

		public bool CanEditMask
		{
			get { return GetValue<bool>(CanEditMaskProperty); }
			private set { SetValue(CanEditMaskProperty, value); }
		}

		public Command SaveCommand { get; }

		public bool HasMaskChanged { get; set; }

		private IFaceRecognitionService FaceRecognitionService { get; }

		private IDispatcherService DispatcherService { get; }

		private IPersonsDictionaryService PersonsDictionaryService { get; }

		/// <summary>
		/// Runs RefreshListView after the 400 ms delay given in the constructor, and is invoked
		/// from OnPropertyChanged on filter changes.
		/// </summary>
		private readonly DelayedAction _delayedAction;

		/// <summary>
		/// Its Token is passed to the group-list load, the similarity search and both edit calls,
		/// and it is disposed in CloseAsync.
		/// </summary>
		private readonly Lifetime _lifeTime = new Lifetime();

		/// <summary>
		/// Extra entry appended to AllPersons so the user can pick no person; Save swaps it for
		/// null, so the edit request then carries a null person ID.
		/// </summary>
		private PersonInfoViewModel UnknownPerson { get; } = new UnknownPersonData();

		public EditRecognitionViewModel(FaceDetectedEventViewModel ev, IFaceRecognitionService faceRecognitionService,
			IDispatcherService dispatcherService, IPersonsDictionaryService personsDictionaryService)
		{
			Event = ev ?? throw new ArgumentNullException(nameof(ev));
			FaceRecognitionService = faceRecognitionService ?? throw new ArgumentNullException(nameof(faceRecognitionService));
			DispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
			PersonsDictionaryService = personsDictionaryService ?? throw new ArgumentNullException(nameof(personsDictionaryService));
			SaveCommand = new Command(Save, CanSave);

			_delayedAction = new DelayedAction(RefreshListView, TimeSpan.FromMilliseconds(400));

			// Attributes may be null, which leaves HasMask null.
			HasMask = Event.Attributes?.IsInMask;
		}
		/// <summary>
		/// The order matters: SelectPersonAsync looks the preselected ID up in AllPersons, which
		/// GetAllPersonsAsync fills.
		/// </summary>
		protected override async Task InitializeAsync()
		{
			// Runs synchronously despite its name and only sets CanEditMask.
			MaskEditCapabilityAsync();

			await GetAllPersonsAsync()
				.ConfigureAwait(false);

			await SelectPersonAsync()
				.ConfigureAwait(false);

			await base.InitializeAsync()
				.ConfigureAwait(false);
		}

		/// <summary>
		/// CanEditMask keeps its default of false when no recognizer exists for the event's source
		/// or the feature query throws.
		/// </summary>
		private void MaskEditCapabilityAsync()
		{
			try
			{
				IFaceRecognition faceRecognition = FaceRecognitionService.TryGetRecognition(Event.OriginalSource);
				if (faceRecognition != null)
				{
					CanEditMask = faceRecognition.GetRecognizerFeatures().FaceAttributesModificationSupported;
				}
			}
			catch (Exception)
			{
				CanEditMask = false;
			}
		}

		/// <summary>
		/// IsFinding is true for the whole load, and any failure ends up as its message in Error.
		/// ConfigureAwait(true) resumes on the caller's context, so the collections and views are
		/// created there.
		/// </summary>
		private async Task GetAllPersonsAsync()
		{
			try
			{
				IsFinding = true;
				Error = string.Empty;
				IFaceRecognition faceRecognition = FaceRecognitionService.TryGetRecognition(Event.OriginalSource);
				if (faceRecognition != null)
				{
					IReadOnlyList<PersonInfoViewModel> allPersons = await PersonsDictionaryService.GetAllPersonsAsync(Event.OriginalSource)
						.ConfigureAwait(true);

					GroupListResponse response = await faceRecognition.GetGroupListAsync(_lifeTime.Token)
						.ConfigureAwait(true);

					// The collection initializer adds UnknownPerson after the loaded persons; the
					// view's sort decides where it is shown.
					AllPersons = new ObservableCollection<PersonInfoViewModel>(allPersons) { UnknownPerson };
					PersonsView = CreatePersonsView();

					Groups = new ObservableCollection<GroupList>(response.Groups);
					// GetDefaultView returns the collection's shared default view, which is then
					// sorted by group name.
					GroupsView = (CollectionView)CollectionViewSource.GetDefaultView(Groups);
					GroupsView.SortDescriptions.Add(new SortDescription(nameof(GroupList.Name), ListSortDirection.Ascending));
				}
			}
			catch (Exception exception)
			{
				Error = exception.Message;
			}
			finally
			{
				IsFinding = false;
			}
		}

		/// <summary>
		/// Takes the event's own person ID if it has one, otherwise the similarity search result.
		/// When no entry matches, SelectedPerson becomes null. Any exception leaves SelectedPerson
		/// as it was, including AllPersons still being null after a failed load.
		/// </summary>
		private async Task SelectPersonAsync()
		{
			try
			{
				IFaceRecognition faceRecognition = FaceRecognitionService.TryGetRecognition(Event.OriginalSource);
				if (faceRecognition == null)
				{
					return;
				}

				string personID = Event.PersonData == null
					? await TryFindSimilarPersonAsync(faceRecognition, Event, _lifeTime.Token)
						.ConfigureAwait(true)
					: Event.PersonData.PersonID;

				SelectedPerson = AllPersons
					.FirstOrDefault(p => p.PersonID == personID);
			}
			catch
			{

			}
		}

		/// <summary>
		/// Three searches run over back-to-back windows that grow 1, 4 and 16 days. With today as D
		/// they are [D, D+1), [D-4, D), [D-20, D-4), so at most 21 days are covered. The single 0.5
		/// s timeout source is created before the loop, so that budget spans all three tries
		/// together. The linked token also cancels with the lifetime token.
		/// </summary>
		private static async Task<string> TryFindSimilarPersonAsync(IFaceRecognition faceRecognition, FaceDetectedEventViewModel ev, CancellationToken cancellationToken)
		{
			TimeSpan timeout = TimeSpan.FromSeconds(0.5);
			int retry = 3;
			int days = 1;
			using CancellationTokenSource cts = new CancellationTokenSource(timeout);
			using CancellationTokenSource linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, cancellationToken);
			// retry-- > 0 runs the body with retry at 3, 2 and 1, so three times; days is
			// multiplied by 4 after each pass.
			for (DateTime end = DateTime.Today.AddDays(1); retry-- > 0; days *= 4)
			{
				DateTime start = end.AddDays(-days);

				string personId = await TryFindSimilarPersonCoreAsync(faceRecognition, ev, start, end, linkedTokenSource.Token);
				if (!string.IsNullOrEmpty(personId))
				{
					return personId;
				}

				// The next, wider window ends where this one started, so no day is searched twice.
				end = start;
			}

			return null;
		}

		private static async Task<string> TryFindSimilarPersonCoreAsync(IFaceRecognition faceRecognition, FaceDetectedEventViewModel ev,
			DateTime start, DateTime end, CancellationToken cancellationToken)
		{
			DateTime startTime = start;
			DateTime endTime = end;
			ObjectSearchRequest request = new ObjectSearchRequest
			{
				StartTime = startTime,
				EndTime = endTime,
				Markers = new Marker[] { ev.Source },
				Confidence = 50,
				TrajectoryID = ev.ID,
				WithImages = false
			};

			try
			{
				ObjectAppearanceResponse response = await faceRecognition.FindSimilarPersonsAsync(request, cancellationToken);
				// Appearances without a recognition are dropped, and the PersonID of the highest
				// Match is returned, or null if none remain. Any exception, including a cancelled
				// token, also gives null, so a timeout simply ends the remaining tries empty.
				var recognitions = response.Appearances
					.Where(x => x.Recognition != null)
					.Select(x => x.Recognition)
					.OrderByDescending(x => x.Match);

				return recognitions.Select(x => x.PersonID).FirstOrDefault();
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Items are shown through FilterPerson and ordered by surname, then name, then patronymic.
		/// </summary>
		private CollectionView CreatePersonsView()
		{
			CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(AllPersons);
			view.Filter = FilterPerson;
			view.SortDescriptions.Add(new SortDescription(nameof(PersonInfoViewModel.Surname), ListSortDirection.Ascending));
			view.SortDescriptions.Add(new SortDescription(nameof(PersonInfoViewModel.Name), ListSortDirection.Ascending));
			view.SortDescriptions.Add(new SortDescription(nameof(PersonInfoViewModel.Patronymic), ListSortDirection.Ascending));
			return view;
		}

		private bool FilterPerson(object person)
		{
			if (!(person is PersonInfoViewModel personViewModel))
			{
				return false;
			}

			return FilteringName(personViewModel) &&
			       FilteringGroup(personViewModel);
		}

		/// <summary>
		/// Every space-separated word must occur, via ContainsIgnoreCase, in at least one of name,
		/// surname or patronymic. For example, "ann smi" shows Name "Anna" with Surname "Smith" (2
		/// of 2 words matched). "ann lee" hides her, since only 1 of 2 words matches. Only whether
		/// innerMatched is above zero counts, not its size.
		/// </summary>
		private bool FilteringName(PersonInfoViewModel person)
		{
			if (string.IsNullOrWhiteSpace(FilterText))
			{
				return true;
			}

			string[] split = FilterText.Split(Space, StringSplitOptions.RemoveEmptyEntries);
			if (split.Length < 1)
			{
				return true;
			}

			int matched = 0;
			foreach (string value in split)
			{
				int innerMatched = 0;
				if (Matches(person.Name, value))
				{
					innerMatched += 1;
				}

				if (Matches(person.Surname, value))
				{
					innerMatched += 1;
				}

				if (Matches(person.Patronymic, value))
				{
					innerMatched += 1;
				}

				if (innerMatched > 0)
				{
					matched += 1;
				}
			}

			return matched == split.Length;
		}

		private static bool Matches(string text, string value)
		{
			return !string.IsNullOrEmpty(text)
			       && text.ContainsIgnoreCase(value);
		}

		/// <summary>
		/// Everyone passes when no group is chosen, and so does a person whose GroupList is null.
		/// Otherwise one of the person's groups must have the chosen group's ID.
		/// </summary>
		private bool FilteringGroup(PersonInfoViewModel person)
		{
			if (FilterGroup is null)
			{
				return true;
			}

			if (person.GroupList == null)
			{
				return true;
			}

			return person.GroupList.Any(x => x.ID == FilterGroup.ID);
		}

		private void RefreshListView()
		{
			// PersonsView is null until the persons load, so the refresh is skipped before then.
			// The call goes through the dispatcher service.
			DispatcherService.BeginInvokeIfRequired(() => PersonsView?.Refresh());
		}

		/// <summary>
		/// Filter changes restart the delayed refresh. A HasMask change sets the flag CanSave reads
		/// and re-queries SaveCommand.
		/// </summary>
		protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.PropertyName == nameof(FilterGroup) ||
				e.PropertyName == nameof(FilterText))
			{
				_delayedAction.Invoke();
			}
			else if (e.PropertyName == nameof(HasMask))
			{
				HasMaskChanged = true;
				SaveCommand?.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Saving is allowed when the selected PersonID differs from the event's, or the mask was
		/// changed. Both sides use ?., so no selection on an event with no person compares equal
		/// (null == null).
		/// </summary>
		private bool CanSave()
		{
			if (SelectedPerson?.PersonID != Event.PersonData?.PersonID)
			{
				return true;
			}

			if (HasMaskChanged)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// async void, so every exception is caught here; failures inside ModifyEventAsync already
		/// set Error.
		/// </summary>
		private async void Save()
		{
			try
			{
				if (SelectedPerson == UnknownPerson)
				{
					SelectedPerson = null;
				}

				await ModifyEventAsync(_lifeTime.Token)
					.ConfigureAwait(false);
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// The recognition edit and then the attribute edit use the same trace ID. Only after both
		/// succeed are the event view model updated and the dialog closed. If either throws, Error
		/// gets the message and the dialog stays open. A missing recognizer returns without
		/// closing, and finally still clears IsFinding.
		/// </summary>
		private async Task ModifyEventAsync(CancellationToken cancellationToken)
		{
			IsFinding = true;
			Error = string.Empty;
			try
			{
				IFaceRecognition faceRecognition = FaceRecognitionService.TryGetRecognition(Event.OriginalSource);
				if (faceRecognition is null)
				{
					return;
				}

				EditRecognitionRequest request = new EditRecognitionRequest
				{
					EditTraceID = Event.ID,
					NewClassPropertiesID = SelectedPerson?.PersonID
				};

				await faceRecognition.EditRecognitionAsync(request, cancellationToken)
					.ConfigureAwait(true);

				EditFaceAttributesRequest request2 = new()
				{
					TraceID = request.EditTraceID,
					HasMask = HasMask,
				};

				await faceRecognition.EditAttributesAsync(request2, cancellationToken)
					.ConfigureAwait(true);

				Event.FixImpersonate(SelectedPerson);
				Event.SetMask(HasMask);

				Close();
			}
			catch (Exception exception)
			{
				Error = exception.Message;
			}
			finally
			{
				IsFinding = false;
			}
		}

		/// <summary>
		/// Clearing Filter drops the shared default view's reference to this instance's
		/// FilterPerson before the lifetime and delayed action are disposed.
		/// </summary>
		protected override Task CloseAsync()
		{
			if (PersonsView is not null)
			{
				PersonsView.Filter = null;
			}

			_lifeTime.Dispose();
			_delayedAction.Dispose();

			return base.CloseAsync();
		}

		/// <summary>
		/// Catel property registrations backing the properties above; only Error has an explicit
		/// default, the empty string.
		/// </summary>
		public static readonly PropertyData EventProperty = RegisterProperty(nameof(Event), typeof(FaceDetectedEventViewModel));

		public static readonly PropertyData IsFindingProperty = RegisterProperty(nameof(IsFinding), typeof(bool));

		public static readonly PropertyData AllPersonsProperty = RegisterProperty(nameof(AllPersons), typeof(ObservableCollection<PersonInfoViewModel>));

		public static readonly PropertyData SelectedPersonProperty = RegisterProperty(nameof(SelectedPerson), typeof(PersonInfoViewModel));

		public static readonly PropertyData ErrorProperty = RegisterProperty(nameof(Error), typeof(string), string.Empty);

		public static readonly PropertyData GroupsProperty = RegisterProperty(nameof(Groups), typeof(ObservableCollection<GroupList>));

		public static readonly PropertyData FilterTextProperty = RegisterProperty(nameof(FilterText), typeof(string));

		public static readonly PropertyData FilterGroupProperty = RegisterProperty(nameof(FilterGroup), typeof(GroupList));

		public static readonly PropertyData PersonsViewProperty = RegisterProperty(nameof(PersonsView), typeof(CollectionView));

		public static readonly PropertyData GroupsViewProperty = RegisterProperty(nameof(GroupsView), typeof(CollectionView));

		public static readonly PropertyData HasMaskProperty = RegisterProperty(nameof(HasMask), typeof(bool?));

		public static readonly PropertyData CanEditMaskProperty = RegisterProperty(nameof(CanEditMask), typeof(bool));
	}
}
