/*
 * Edits the list of alarm monitor profiles for an alarm monitor widget and records which profile
 * the widget shows. ProfilesList mirrors ProfilesService.Profiles: it wraps each profile in an
 * editor view model through Factory and destroys that wrapper through Deleted. Profiles are added
 * and removed on the service collection, and the matching wrapper is then looked up in
 * ProfilesList. InitializeAsync creates ChannelsVm, whose channel and pin actions feed the
 * selected profile, and restores the selection from the widget. OnPropertyChanged writes the
 * selected profile's ID back to the widget and keeps SelectedProfileName and the profile's Name in
 * step.
 */
using Catel.Data;
using Catel.MVVM;
using JetBrains.Annotations;
using TelreRex.AlarmMonitor.Profile;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelreRex.AlarmMonitor.ViewModels
{
    [PublicAPI]
    public class AlarmMonitorEditorViewModel : ViewModelBase
    {
        #region Dependency properties

        /// <summary>
        /// Registered with a default of true, so the profiles list starts opened; only
        /// OpenProfilesListCommand changes it afterwards.
        /// </summary>
        public static readonly PropertyData IsProfilesListOpenedProperty =
            RegisterProperty<AlarmMonitorEditorViewModel, bool>
            (x => x.IsProfilesListOpened, true, null, true);

        public bool IsProfilesListOpened
        {
            get => GetValue<bool>(IsProfilesListOpenedProperty);
            private set => SetValue(IsProfilesListOpenedProperty, value, true);
        }

        public static readonly PropertyData SelectedProfileProperty = RegisterProperty<AlarmMonitorEditorViewModel, AlarmMonitorProfileEditorViewModel>
            (x => x.SelectedProfile);

        public AlarmMonitorProfileEditorViewModel SelectedProfile
        {
            get => GetValue<AlarmMonitorProfileEditorViewModel>(SelectedProfileProperty);
            set => SetValue(SelectedProfileProperty, value, true);
        }

        public static readonly PropertyData SelectedProfileNameProperty = RegisterProperty<AlarmMonitorEditorViewModel, string>
            (x => x.SelectedProfileName);

        public string SelectedProfileName
        {
            get => GetValue<string>(SelectedProfileNameProperty);
            set => SetValue(SelectedProfileNameProperty, value, true);
        }

        public static readonly PropertyData ChannelsVmProperty = RegisterProperty<AlarmMonitorEditorViewModel, ChannelsViewModel>
            (x => x.ChannelsVm);

        public ChannelsViewModel ChannelsVm
        {
            get => GetValue<ChannelsViewModel>(ChannelsVmProperty); 
            private set => SetValue(ChannelsVmProperty, value, true);
        }

        public static readonly PropertyData DeviceListWidthProperty = RegisterProperty<AlarmMonitorEditorViewModel, double>
            (x => x.DeviceListWidth);

        /// <summary>
        /// Mapped by Catel to the same-named property of the Widget model, so the splitter width is
        /// stored on the widget.
        /// </summary>
        [ViewModelToModel]
        public double DeviceListWidth
        {
            get => GetValue<double>(DeviceListWidthProperty);
            set => SetValue(DeviceListWidthProperty, value, true);
        }

        public static readonly PropertyData WidgetProperty = RegisterProperty<AlarmMonitorEditorViewModel, AlarmMonitorWidget>
            (x => x.Widget);

        /// <summary>
        /// Model property for the ViewModelToModel mappings; with IEditableObject support off,
        /// Catel does not use the widget's edit transactions to revert mapped changes on cancel.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        private AlarmMonitorWidget Widget
        {
            get => GetValue<AlarmMonitorWidget>(WidgetProperty);
            set => SetValue(WidgetProperty, value, true);
        }

        #endregion

        #region Commands

        public Command AddProfileCommand { get; }

        public Command RemoveProfileCommand { get; }

        public Command OpenProfilesListCommand { get; }

        public Command<IServerChannel> AddChannelCommand { get; }

        public Command<ICameraPin> AddPinCommand { get; }

        #endregion

        #region Private properties

        private IAlarmMonitorProfilesService ProfilesService { get; }

        private IViewModelFactory ViewModelFactory { get; }

        private IDialogService DialogService { get; }

        #endregion

        #region Public properties
        /// <summary>
        /// Follows ProfilesService.Profiles; only the service collection is changed directly, and
        /// this list follows it.
        /// </summary>
        public SynchronizedObservableCollection<AlarmMonitorProfileEditorViewModel, AlarmMonitorProfile> ProfilesList { get; }

        #endregion

        #region Constructor & destructor

        /// <summary>
        /// The channel and pin commands must exist here, because InitializeAsync hands them to
        /// ChannelsVm; any null dependency throws ArgumentNullException.
        /// </summary>
        public AlarmMonitorEditorViewModel(AlarmMonitorWidget widget, IAlarmMonitorProfilesService profilesService,
            IViewModelFactory viewModelFactory, IDialogService dialogService)
        {
            Widget = widget ?? throw new ArgumentNullException(nameof(widget));
            ProfilesService = profilesService ?? throw new ArgumentNullException(nameof(profilesService));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));

            AddProfileCommand = new Command(ExecuteAddProfileCommand);
            RemoveProfileCommand = new Command(ExecuteRemoveProfileCommand);
            OpenProfilesListCommand = new Command(ExecuteOpenProfilesListCommand);

            ProfilesList = new SynchronizedObservableCollection<AlarmMonitorProfileEditorViewModel, AlarmMonitorProfile>(ProfilesService.Profiles, Factory, Deleted);

            AddChannelCommand = new Command<IServerChannel>(AddChannel, CanAddChannel, Global.Language.AddToView);
            AddPinCommand = new Command<ICameraPin>(AddPin, CanAddPin, Global.Language.AddToView);
        }

        /// <summary>
        /// Called by ProfilesList when a profile leaves the service collection, so each removed
        /// wrapper is destroyed.
        /// </summary>
        private void Deleted(AlarmMonitorProfileEditorViewModel viewModel) => CatelViewModelHelper.Destroy(viewModel);

        private AlarmMonitorProfileEditorViewModel Factory(AlarmMonitorProfile profile) 
            => ViewModelFactory.CreateViewModel<AlarmMonitorProfileEditorViewModel>(profile);

        #endregion

        private bool CanAddPin(ICameraPin cameraPin)
        {
            return true;
        }

        /// <summary>
        /// Does nothing when no profile is selected.
        /// </summary>
        private void AddPin(ICameraPin cameraPin)
        {
            SelectedProfile?.AddPin(cameraPin);
        }

        /// <summary>
        /// A null channel cannot be added; any other channel is judged by ServerChannelHelper.
        /// </summary>
        private bool CanAddChannel(IServerChannel channel)
        {
            if (channel == null)
            {
                return false;
            }

            return ServerChannelHelper.CanAddChannelInUserListNoAdam(channel);
        }

        private void AddChannel(IServerChannel channel)
        {
            SelectedProfile?.AddChannel(channel);
        }

        private void ExecuteOpenProfilesListCommand() 
            => IsProfilesListOpened = !IsProfilesListOpened;

        /// <summary>
        /// The next selection is chosen while the item is still in the list, and SelectedProfile is
        /// moved before the removal. The widget therefore records the neighbour's ID, not the ID of
        /// the deleted profile. Declining the dialog, or having nothing selected, leaves everything
        /// unchanged.
        /// </summary>
        private async void ExecuteRemoveProfileCommand()
        {
            var selectedItem = SelectedProfile;

            if (selectedItem == null) return;

            bool result = await DialogService.ShowConfirmDialogAsync(this, 
                Global.Language.DeleteAlarmProfileDialogTitleText,
                $"{Global.Language.DeleteAlarmProfileDilaogBodyText} \"{selectedItem.Profile.Name}\"?");

            if (!result) return;

            int newSelectedIndex = ProfilesList.GetSelectedIndexAfterRemovingItem(selectedItem);

            // Guards against an index of -1 or one past the end, for example when the removed
            // profile is the only one.
            if (newSelectedIndex >= 0 && newSelectedIndex < ProfilesList.Count)
            {
                SelectedProfile = ProfilesList[newSelectedIndex];
            }

            ProfilesService.Profiles.Remove(selectedItem.Profile);
        }

        private void ExecuteAddProfileCommand()
        {
            // Collects the existing names so the new profile gets a name, based on the localized
            // "Profile" text, that is not yet used.
            var usedNames = ProfilesService.Profiles.Select(x => x.Name).ToArray();
            var uniqueName = UniqueNameHelper.GetUniqueName(usedNames, Global.Language.Profile);

            var newProfile = new AlarmMonitorProfile(uniqueName);
            ProfilesService.Profiles.Add(newProfile);

            // Selects the wrapper that ProfilesList holds for the new profile, matched by
            // ProfileID; FirstOrDefault yields null if none matches.
            SelectedProfile = ProfilesList.FirstOrDefault(x => x.Profile.ProfileID == newProfile.ProfileID);
        }

        protected override async Task InitializeAsync()
        {
            // The view model's own commands become the connect actions of the channel tree, so
            // choosing a channel or pin there adds it to SelectedProfile.
            ChannelsVm = ViewModelFactory.CreateViewModel<ChannelsViewModel>();
            ChannelsVm.ChannelConnectCommand = AddChannelCommand;
            ChannelsVm.PinConnectCommand = AddPinCommand;

            // Restores the widget's saved selection; if no profile has that ID, SelectedProfile
            // stays null.
            SelectedProfile = ProfilesList.FirstOrDefault(x => x.Profile.ProfileID == Widget.SelectedProfileID);

            await base.InitializeAsync();
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedProfile))
            {
                // With nothing selected the widget still gets an ID. With an empty list it gets
                // Guid.Empty as a string. With profiles A and B and no selection it gets A's ID.
                Widget.SelectedProfileID = 
                    SelectedProfile != null ? SelectedProfile.Profile.ProfileID : 
                    ProfilesList.Count == 0 ? Guid.Empty.ToString() : 
                    ProfilesList.First().Profile.ProfileID;

                // Setting this re-enters OnPropertyChanged for SelectedProfileName, which writes
                // the same name back to the profile.
                SelectedProfileName = SelectedProfile?.Profile.Name;
            }

            if (e.PropertyName == nameof(SelectedProfileName))
            {
                if (SelectedProfile != null)
                {
                    // Edits made in the name field are written straight into the selected
                    // profile's Name.
                    SelectedProfile.Profile.Name = SelectedProfileName;
                }
            }

            base.OnPropertyChanged(e);
        }

    }
}
