/*
 * Shows the profile that belongs to one video panel widget: the widget is held as a Catel model
 * property, and when the view model initializes, the profile whose ID matches the widget's ID is
 * looked up and exposed as SelectedProfile.
 */
using System;
using Catel.Data;
using Catel.MVVM;

namespace TelreRex.VideoPanel.ViewModels
{
    public class VideoPanelShowEditorViewModel : ViewModelBase
    {
        public static readonly PropertyData SelectedProfileProperty = 
            RegisterProperty<VideoPanelShowEditorViewModel, Profile.VideoPanelProfile>(
            x => x.SelectedProfile);

        public static readonly PropertyData WidgetProperty = RegisterProperty<VideoPanelShowEditorViewModel, VideoPanelWidget>(
            x => x.Widget);

        public Profile.VideoPanelProfile SelectedProfile
        {
            get => GetValue<Profile.VideoPanelProfile>(SelectedProfileProperty);
            set => SetValue<Profile.VideoPanelProfile>(SelectedProfileProperty, value, true);
        }

        /// <summary>
        /// Registered as a Catel model without IEditableObject support, so Catel does not begin,
        /// cancel or end edits on the widget.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        private VideoPanelWidget Widget
        {
            get => GetValue<VideoPanelWidget>(WidgetProperty);
            set => SetValue<VideoPanelWidget>(WidgetProperty, value, true);
        }

        private IVideoPanelProfilesService ProfilesService { get; }

        public VideoPanelShowEditorViewModel(VideoPanelWidget widget, IVideoPanelProfilesService profilesService)
        {
            Widget = widget ?? throw new ArgumentNullException(nameof(widget));
            ProfilesService = profilesService ?? throw new ArgumentNullException(nameof(profilesService));
        }

        
        protected override System.Threading.Tasks.Task InitializeAsync()
        {
            // The lookup waits for initialization instead of running in the constructor, and uses
            // the widget's ID as the profile ID.
            SelectedProfile = ProfilesService.FindProfileByID(Widget.ID);
            return base.InitializeAsync();
        }
    }
}
