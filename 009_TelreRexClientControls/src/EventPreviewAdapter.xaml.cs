/*
 * Code-behind for an adapter control that loads its XAML and adds one flag,
 * IsClassConfidenceShown.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// Interaction logic for EventPreviewAdapter.xaml
    /// </summary>
    public partial class EventPreviewAdapter : UserControl
    {
        public EventPreviewAdapter()
        {
            InitializeComponent();
        }

        #region IsClassConfidenceShown Property

        /// <summary>
        /// Registered without metadata, so an unset value reads as default(bool), which is false.
        /// </summary>
        public static readonly DependencyProperty IsClassConfidenceShownProperty =
            DependencyProperty.Register("IsClassConfidenceShown", typeof(bool), typeof(EventPreviewAdapter));

        public bool IsClassConfidenceShown
        {
            get => (bool)GetValue(IsClassConfidenceShownProperty);
            set => SetValue(IsClassConfidenceShownProperty, value);
        }

        #endregion

    }
}
