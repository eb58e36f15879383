/*
 * Code-behind for an event preview control, holding only dependency properties for markup and
 * callers to bind. Four are boolean flags defaulting to false, covering animation, expanded mode,
 * class-confidence display and the extra-picture requirement. The fifth is a save command. The
 * class reacts to none of them itself.
 */
using System.Windows;
using System.Windows.Controls;
using Catel.MVVM;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// Interaction logic for EventPreview.xaml
    /// </summary>
    public partial class EventPreview : UserControl
    {
        public EventPreview()
        {
            InitializeComponent();
        }

        #region IsAnimating Property

        /// <summary>
        /// The string name must match the wrapper's name, just as nameof guarantees for
        /// SaveEventCommand.
        /// </summary>
        public static readonly DependencyProperty IsAnimatingProperty = DependencyProperty.Register(
           "IsAnimating", typeof(bool), typeof(EventPreview), new PropertyMetadata(false));


        public bool IsAnimating
        {
            get => (bool)GetValue(IsAnimatingProperty);
            set => SetValue(IsAnimatingProperty, value);
        }

        #endregion

        #region SaveEventCommand Property

        /// <summary>
        /// Typed as Catel's Command rather than ICommand, so only a Command instance or a subclass
        /// can be assigned or bound. The default is null, meaning no command.
        /// </summary>
        public static readonly DependencyProperty SaveEventCommandProperty =
            DependencyProperty.Register(nameof(SaveEventCommand), typeof(Command), typeof(EventPreview), new PropertyMetadata(null));

        public Command SaveEventCommand
        {
            get => (Command)GetValue(SaveEventCommandProperty);
            set => SetValue(SaveEventCommandProperty, value);
        }

        #endregion

        #region ExpandedMode Property

        /// <summary>
        /// Registered with metadata defaulting to false, so the preview starts in its non-expanded
        /// mode.
        /// </summary>
        public static readonly DependencyProperty ExpandedModeProperty =
            DependencyProperty.Register("ExpandedMode", typeof(bool), typeof(EventPreview), new PropertyMetadata(false));

        public bool ExpandedMode
        {
            get => (bool)GetValue(ExpandedModeProperty);
            set => SetValue(ExpandedModeProperty, value);
        }

        #endregion

        #region IsClassConfidenceShown Property

        /// <summary>
        /// Class confidence stays hidden unless this is set to true.
        /// </summary>
        public static readonly DependencyProperty IsClassConfidenceShownProperty =
            DependencyProperty.Register("IsClassConfidenceShown", typeof(bool), typeof(EventPreview), new PropertyMetadata(false));

        public bool IsClassConfidenceShown
        {
            get => (bool)GetValue(IsClassConfidenceShownProperty);
            set => SetValue(IsClassConfidenceShownProperty, value);
        }

        #endregion

        #region ExtraPictureRequired Property

        /// <summary>
        /// The extra-picture flag defaults to false.
        /// </summary>
        public static readonly DependencyProperty ExtraPictureRequiredProperty =
            DependencyProperty.Register("ExtraPictureRequired", typeof(bool), typeof(EventPreview), new PropertyMetadata(false));

        public bool ExtraPictureRequired
        {
            get => (bool)GetValue(ExtraPictureRequiredProperty);
            set => SetValue(ExtraPictureRequiredProperty, value);
        }

        #endregion
    }
}
