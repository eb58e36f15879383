/*
 * Drives a dialog that adds a person to a face-recognition dictionary on an analytics server. It
 * opens a photo picker as soon as it is built and fills the surname, name and patronymic from the
 * chosen file name. Before base initialisation it loads the existing persons and the person groups
 * from the first connected server that has face recognition. Saving checks for an existing person
 * with the same full name, asks for confirmation in that case, then sends an AddPersonRequest and
 * closes the dialog. A shared Lifetime token covers the server calls, and Close disposes it and
 * removes the event handlers.
 */
namespace TelreRex.EventFeed.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Data;
    using Catel.Data;
    using Catel.MVVM;
    using Catel.Services;
    using ClientCore;
    using TelreRex.EventFeed.Common.ViewModels;
    using EventFeedCore;
    using TelreRex.EventFeed.FaceRecognition.Helpers;
    using TelreRex.UICommon;
    using Client.SDK;
    using Client.Models;
    using ViewModels;

    /// <summary>
    /// Holds the dialog state for adding a person; fields entered by the user live in PersonInfo,
    /// while this class owns server access, group selection and the save flow.
    /// </summary>
    public class AddPersonViewModel : HeaderedDialogViewModel
    {
        /// <summary>
        /// These Catel registered properties store their values through GetValue/SetValue, which is
        /// how their change notifications reach bindings.
        /// </summary>
        public static readonly PropertyData ErrorProperty =
            RegisterProperty<AddPersonViewModel, string>(x => x.Error);

        public static readonly PropertyData GroupListIsOpenProperty =
            RegisterProperty<AddPersonViewModel, bool>(x => x.GroupListIsOpen);

        public static readonly PropertyData GroupListTitleProperty =
            RegisterProperty<AddPersonViewModel, string>(x => x.GroupListTitle);

        public static readonly PropertyData AvailablePersonGroupsProperty =
            RegisterProperty<AddPersonViewModel, ObservableCollection<PersonGroupsViewModel>>(x => x.AvailablePersonGroups);

        public static readonly PropertyData GroupsViewProperty =
            RegisterProperty<AddPersonViewModel, CollectionView>(x => x.GroupsView);

        public static readonly PropertyData ConfirmDialogViewModelProperty =
            RegisterProperty<AddPersonViewModel, ConfirmDialogViewModel>(x => x.ConfirmDialogViewModel);

        public static readonly PropertyData IsInProcessProperty =
            RegisterProperty<AddPersonViewModel, bool>(x => x.IsInProcess);

        /// <summary>
        /// The token of this lifetime is passed to the group-list and add-person requests, and
        /// Close disposes it.
        /// </summary>
        private readonly Lifetime _lifeTime = new Lifetime();

        public AddPersonViewModel(AddPersonParameter addPersonParameter, IOpenFileService openFileService,
            IFaceRecognitionService faceRecognitionService, IPersonsDictionaryService personsDictionaryService,
            IAnalyticsLinkService analyticsLinkService, IViewModelFactory viewModelFactory)
        {
            // Every dependency is required, so a null argument fails construction before any
            // command exists.
            AddPersonParameter = addPersonParameter ?? throw new ArgumentNullException(nameof(addPersonParameter));
            OpenFileService = openFileService ?? throw new ArgumentNullException(nameof(openFileService));
            FaceRecognitionService =
                faceRecognitionService ?? throw new ArgumentNullException(nameof(faceRecognitionService));
            PersonsDictionaryService = personsDictionaryService ??
                                       throw new ArgumentNullException(nameof(personsDictionaryService));
            AnalyticsLinkService = analyticsLinkService ??
                                   throw new ArgumentNullException(nameof(analyticsLinkService));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));

            // Only the channel collection is captured here; ConnectedAnalyticsServers reads it
            // again on each access, so later changes to the collection are seen.
            Channels = AddPersonParameter.Channels;
            // Each command hands its task to TaskWatcher.Watch with a message and returns without
            // waiting for the task.
            AddPhotoCommand = new Command(() =>
                TaskWatcher.Watch(AddPersonPhotoAsync(), @"Add person failed!"));
            // Apply is enabled only while CanSavePerson holds; PersonInfo_PropertyChanged asks for
            // that check again.
            ApplyCommand = new Command(() =>
                    TaskWatcher.Watch(SavePersonAsync(), $@"Save person failed!"),
                CanSavePerson);
            SelectedGroupCommand = new Command<PersonGroupsViewModel>(SelectedGroup);
            // The file picker opens right away, so the dialog starts by asking for a photo; if it
            // is cancelled, every field stays empty and Apply stays disabled.
            TaskWatcher.Watch(AddPersonPhotoAsync(), @"Load person photo failed!");
            PersonInfo.PropertyChanged += PersonInfo_PropertyChanged;
        }

        public bool IsInProcess
        {
            get { return GetValue<bool>(IsInProcessProperty); }
            private set { SetValue(IsInProcessProperty, value); }
        }

        public ConfirmDialogViewModel ConfirmDialogViewModel
        {
            get { return GetValue<ConfirmDialogViewModel>(ConfirmDialogViewModelProperty); }
            private set { SetValue(ConfirmDialogViewModelProperty, value); }
        }

        public string Error
        {
            get { return GetValue<string>(ErrorProperty); }
            private set { SetValue(ErrorProperty, value); }
        }

        public bool GroupListIsOpen
        {
            get { return GetValue<bool>(GroupListIsOpenProperty); }
            set { SetValue(GroupListIsOpenProperty, value); }
        }

        public string GroupListTitle
        {
            get { return GetValue<string>(GroupListTitleProperty); }
            private set { SetValue(GroupListTitleProperty, value); }
        }

        private ObservableCollection<PersonGroupsViewModel> AvailablePersonGroups
        {
            get { return GetValue<ObservableCollection<PersonGroupsViewModel>>(AvailablePersonGroupsProperty); }
            set { SetValue(AvailablePersonGroupsProperty, value); }
        }

        public AddedPersonInfoViewModel PersonInfo { get; } = new AddedPersonInfoViewModel();

        public CollectionView GroupsView
        {
            get { return GetValue<CollectionView>(GroupsViewProperty); }
            private set { SetValue(GroupsViewProperty, value); }
        }

        public Command AddPhotoCommand { get; }

        public Command ApplyCommand { get; }
      
        public Command<PersonGroupsViewModel> SelectedGroupCommand { get; }

        
        /// <summary>
        /// Only the surname and the photo are required; the name and patronymic may be empty. For
        /// example, a file "Alpha.png" gives surname "Alpha" and a photo, which enables saving.
        /// </summary>
        private bool CanSavePerson() => !string.IsNullOrEmpty(PersonInfo.Surname) && PersonInfo.Photo != null;

        private AddPersonParameter AddPersonParameter { get; }

        private IOpenFileService OpenFileService { get; }

        private IFaceRecognitionService FaceRecognitionService { get; }

        private IPersonsDictionaryService PersonsDictionaryService { get; }

        private IAnalyticsLinkService AnalyticsLinkService { get; }

        private IViewModelFactory ViewModelFactory { get; }

        private ReadOnlyObservableCollection<TrackedAnalyticsChannel> Channels { get; }

        /// <summary>
        /// Stays null until GetAllPersonsAsync succeeds, and the duplicate-name check in
        /// SavePersonAsync is skipped while it is null.
        /// </summary>
        private IReadOnlyList<Client.ViewModels.PersonInfoViewModel> AllPersons { get; set; }

        private void PersonInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any PersonInfo change, including the Photo notification from SetPhoto, re-evaluates
            // whether Apply is enabled.
            ApplyCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Returns the user's answer, or false if the factory returns null or anything throws. The
        /// finally block always destroys the dialog view model and clears the property, whichever
        /// way the method exits.
        /// </summary>
        private async Task<bool> OpenConfirmDialogAsync()
        {
            try
            {
                ConfirmDialogViewModel = ViewModelFactory.CreateViewModel<ConfirmDialogViewModel>(
                    new DialogParameter(
                        Client.Localization.Global.Language.ConfirmSaveDialogTitle,
                        Client.Localization.Global.Language.ConfirmSaveDialogQuestion));
                if (ConfirmDialogViewModel != null)
                {
                    // ConfigureAwait(true) resumes on the captured context, so the finally block
                    // clears the bound property on that same context.
                    return await ConfirmDialogViewModel.Completion.ConfigureAwait(true);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
            finally
            {
                if (ConfirmDialogViewModel != null)
                {
                    CatelViewModelHelper.Destroy(ConfirmDialogViewModel);
                }

                ConfirmDialogViewModel = null;
            }

            return false;
        }

        protected override async Task InitializeAsync()
        {
            // Persons and groups are loaded before base initialisation, so AllPersons and
            // GroupsView are filled first when the load succeeds.
            await GetAllPersonsAsync().ConfigureAwait(false);
            await base.InitializeAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Takes each channel whose Channel is not null, gets its analyzers, keeps the servers
        /// whose Analytics has FaceRecognition, and removes duplicates. The query runs again on
        /// every read.
        /// </summary>
        private IEnumerable<IServer> ConnectedAnalyticsServers =>
            Channels.Select(x => x.Channel).Where(x => x != null).SelectMany(x => AnalyticsLinkService.GetAnalyzers(x))
                .Select(x => x.Server).Where(x => x.Analytics?.FaceRecognition != null).Distinct();

        /// <summary>
        /// Null when no such server exists; each read re-runs the whole query, so one method can
        /// read it more than once.
        /// </summary>
        private Marker AnalyticServer => ConnectedAnalyticsServers.FirstOrDefault()?.Marker;

        private async Task GetAllPersonsAsync()
        {
            // Any failure is swallowed. If the group request fails after the person list loads,
            // AllPersons is set while the groups and GroupsView stay null.
            try
            {
                var faceRecognition = FaceRecognitionService.TryGetRecognition(AnalyticServer);
                // With no recognition service, nothing loads and the dialog works without groups
                // or a duplicate check.
                if (faceRecognition != null)
                {
                    var persons = await PersonsDictionaryService.GetAllPersonsAsync(AnalyticServer).ConfigureAwait(true);
                    AllPersons = new List<Client.ViewModels.PersonInfoViewModel>(persons);
                    var groupListResponse = await faceRecognition.GetGroupListAsync(_lifeTime.Token).ConfigureAwait(true);
                    AvailablePersonGroups = new ObservableCollection<PersonGroupsViewModel>(groupListResponse.Groups.Select(g => new PersonGroupsViewModel(g)));
                    // The sort applies only to the view. AvailablePersonGroups keeps the server's
                    // order, and GroupListTitle is built in that order.
                    GroupsView = (CollectionView)CollectionViewSource.GetDefaultView(AvailablePersonGroups);
                    GroupsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    foreach (var group in AvailablePersonGroups)
                    {
                        // These handlers keep GroupListTitle current, and Close removes them.
                        group.PropertyChanged += Group_PropertyChanged;
                    }
                }
            }
            catch (Exception)
            {
                // ignore
            }
        }

        /// <summary>
        /// Reacts only to IsChecked and rebuilds the title from all checked groups. With groups A,
        /// B, C in collection order and C and A checked, the title is "A, C"; with none checked it
        /// is an empty string.
        /// </summary>
        private void Group_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(PersonGroupsViewModel.IsChecked))
            {
                IEnumerable<string> groups = AvailablePersonGroups.Where(g => g.IsChecked).Select(g => g.Name);
                GroupListTitle = string.Join(", ", groups);
            }
        }

        private static void SelectedGroup(PersonGroupsViewModel group)
        {
            // The title change follows from the IsChecked notification that Group_PropertyChanged
            // listens for.
            group.IsChecked = !group.IsChecked;
        }

        /// <summary>
        /// Runs the save: an optional duplicate confirmation, the add request, then Close on
        /// success. Errors go to Error, and IsInProcess is reset in every case.
        /// </summary>
        private async Task SavePersonAsync()
        {
            // Clears the previous message and marks the dialog busy until the finally block.
            Error = string.Empty;
            IsInProcess = true;
            try
            {
                // A duplicate means all three name parts are equal. Declining the confirmation
                // returns without saving and leaves the dialog open.
                if (AllPersons?.FirstOrDefault(MatchName) is not null)
                {
                    if (!await OpenConfirmDialogAsync().ConfigureAwait(true))
                    {
                        return;
                    }
                }

                var faceRecognition = FaceRecognitionService.TryGetRecognition(AnalyticServer);
                // With no recognition server, the method returns with no error message and the
                // dialog stays open.
                if (faceRecognition == null)
                {
                    return;
                }

                var request = GetPersonProperties();
                await faceRecognition.AddPersonAsync(request, _lifeTime.Token).ConfigureAwait(true);
                // Close is reached only after the request completes without throwing.
                Close();
            }
            catch (AnalyticsException aex)
            {
                // An AnalyticsException shows its own message; any other exception shows a fixed
                // generic text.
                Error = aex.Message;
            }
            catch (Exception)
            {
                Error = @"Произошла непредвиденная ошибка";
            }
            finally
            {
                IsInProcess = false;
            }
        }

        /// <summary>
        /// Uses string ==, which is ordinal and case-sensitive, and a null part equals another null
        /// part.
        /// </summary>
        private bool MatchName(Client.ViewModels.PersonInfoViewModel person)
        {
            return person.Name == PersonInfo.Name &&
                   person.Surname == PersonInfo.Surname &&
                   person.Patronymic == PersonInfo.Patronymic;
        }

        private AddPersonRequest GetPersonProperties()
        {
            // Copies the current form values. Only checked groups are sent, and if groups never
            // loaded the list is empty.
            return new AddPersonRequest
            {
                Surname = PersonInfo.Surname,
                Name = PersonInfo.Name,
                Patronymic = PersonInfo.Patronymic,
                PhotoData = PersonInfo.RawPhoto,
                GroupList = (AvailablePersonGroups ?? Enumerable.Empty<PersonGroupsViewModel>())
                    .Where(group => group.IsChecked)
                    .Select(group => group.Group)
                    .ToList(),
                Gender = PersonInfo.Gender,
                Birthday = PersonInfo.Birthday,
                Information = PersonInfo.Information
            };
        }

        /// <summary>
        /// Lets the user pick a photo. A null or whitespace file name counts as cancelled and
        /// changes nothing, while a FileLoadException shows its message.
        /// </summary>
        private async Task AddPersonPhotoAsync()
        {            
            try
            {
                Error = string.Empty;
                // Passes the default token, so the picker is not tied to _lifeTime.
                var fileName = await PersonPhotoHelper.LoadPhotoAsync(OpenFileService, default).ConfigureAwait(false);
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    return;
                }
                
                FillPersonInfo(fileName);
            }
            catch (FileLoadException ex)
            {
                Error = ex.Message;
            }
            catch (Exception)
            {
                Error = @"Произошла непредвиденная ошибка";
            }
        }

        /// <summary>
        /// Reads the file bytes into PersonInfo and then overwrites all three name fields from the
        /// file name, replacing anything already typed.
        /// </summary>
        private void FillPersonInfo(string fileName)
        {
            var photo = PersonPhotoHelper.ReadFile(fileName);
            PersonInfo.SetPhoto(photo);
            // Splits on spaces and drops empty parts. "Alpha  Beta Gamma Delta.png" gives Alpha,
            // Beta, Gamma, and Delta is ignored; "Alpha.png" gives surname Alpha and empty name
            // and patronymic.
            var fileNameArray = Path.GetFileNameWithoutExtension(fileName).Split([' '], StringSplitOptions.RemoveEmptyEntries);
            var surname = fileNameArray.ElementAtOrDefault(0) ?? string.Empty;
            var name = fileNameArray.ElementAtOrDefault(1) ?? string.Empty;
            var patronymic = fileNameArray.ElementAtOrDefault(2) ?? string.Empty;

            PersonInfo.Surname = surname;
            PersonInfo.Name = name;
            PersonInfo.Patronymic = patronymic;
        }

        /// <summary>
        /// Unsubscribes from PersonInfo, disposes the lifetime used by pending requests, removes
        /// the group handlers if groups loaded, and only then closes the base dialog.
        /// </summary>
        protected override void Close()
        {
            PersonInfo.PropertyChanged -= PersonInfo_PropertyChanged;
            _lifeTime.Dispose();
            if (AvailablePersonGroups != null)
            {
                foreach (var group in AvailablePersonGroups)
                {
                    group.PropertyChanged -= Group_PropertyChanged;
                }
            }
            base.Close();
        }
    }
}

namespace TelreRex.EventFeed.ViewModels
{
    using System.Collections.ObjectModel;
    using Client.SDK;
    using System;

    /// <summary>
    /// Carries the channels that decide which analytics server the dialog talks to; a null
    /// collection is rejected.
    /// </summary>
    public class AddPersonParameter
    {
        public ReadOnlyObservableCollection<TrackedAnalyticsChannel> Channels { get; }

        public AddPersonParameter(ReadOnlyObservableCollection<TrackedAnalyticsChannel> channels)
        {
            Channels = channels ?? throw new ArgumentNullException(nameof(channels));
        }
    }
}

namespace TelreRex.EventFeed.ViewModels
{
    using System;
    using System.Windows.Media.Imaging;
    using TelreRex.EventFeed.FaceRecognition.Helpers;
    using TelreRex.Client.SDK;

    /// <summary>
    /// Holds the form values for the new person. Each setter goes through SetProperty, which the
    /// owning dialog listens to in order to re-enable Apply.
    /// </summary>
    public class AddedPersonInfoViewModel : NotifyObject
    {
        private string _surname;
        private string _name;
        private string _patronymic;
        private bool _isMale;
        private DateTime _birthday;
        private string _information;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Surname
        {
            get { return _surname; }
            set { SetProperty(ref _surname, value); }
        }

        public string Patronymic
        {
            get { return _patronymic; }
            set { SetProperty(ref _patronymic, value); }
        }

        public bool IsMale
        {
            get { return _isMale; }
            set { SetProperty(ref _isMale, value); }
        }

        private bool _isFemale;
        public bool IsFemale
        {
            get { return _isFemale; }
            set { SetProperty(ref _isFemale, value); }
        }

        /// <summary>
        /// Derived from two independent flags. Both set or both clear gives Unknown, only IsMale
        /// gives Man, and only IsFemale gives Women. No change notification is raised for Gender
        /// itself; it is read when the request is built.
        /// </summary>
        public Gender Gender
        {
            get
            {
                if (IsMale == IsFemale)
                {
                    return Gender.Unknown;
                }

                return IsMale ? Gender.Man : Gender.Women;
            }
        }

        public DateTime Birthday
        {
            get { return _birthday; }
            set { SetProperty(ref _birthday, value); }
        }

        public string Information
        {
            get
            {
                return _information;
            }
            set
            {
                SetProperty(ref _information, value);
            }
        }

        /// <summary>
        /// Used as the starting Birthday, so an untouched form still sends this date.
        /// </summary>
        public DateTime DefaultBirthday { get; } = new DateTime(1990, 1, 1);

        /// <summary>
        /// Changed only through SetPhoto; a non-null value is one of the two conditions for saving.
        /// </summary>
        public BitmapSource Photo { get; private set; }

        public byte[] RawPhoto { get; private set; }

        public AddedPersonInfoViewModel()
        {
            Birthday = DefaultBirthday;
        }

        /// <summary>
        /// Keeps the raw bytes for the request and the decoded image for display. Only Photo raises
        /// a notification, and RawPhoto does not.
        /// </summary>
        public void SetPhoto(byte[] imageBytes)
        {
            RawPhoto = imageBytes;
            Photo = BytesToImage(imageBytes);
            OnPropertyChanged(nameof(Photo));
        }

        private static BitmapSource BytesToImage(byte[] bytes) => PersonPhotoHelper.BytesToImage(bytes);
    }
}
