/*
 * Code-behind for an expanded event view based on Catel's UserControl rather than the WPF one. It
 * adds two dependency properties for the markup to use, a background opacity and a
 * class-confidence flag.
 */
using System.Windows;
using System.Windows.Controls;
using Catel.Windows.Controls;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// Interaction logic for ExpandedEventView.xaml
    /// </summary>
    public partial class ExpandedEventView : Catel.Windows.Controls.UserControl
    {
        public ExpandedEventView()
        {
            InitializeComponent();
        }

        #region OpacityBackground Property

        /// <summary>
        /// Defaults to 0.75 when nothing sets it. No validation callback is registered, so any
        /// double is accepted.
        /// </summary>
        public static readonly DependencyProperty OpacityBackgroundProperty =
            DependencyProperty.Register("OpacityBackground", typeof(double), typeof(ExpandedEventView), new PropertyMetadata(0.75));

        public double OpacityBackground
        {
            get => (double)GetValue(OpacityBackgroundProperty);
            set => SetValue(OpacityBackgroundProperty, value);
        }

        #endregion

        #region IsClassConfidenceShown Property

        /// <summary>
        /// Registered without metadata, so the flag reads false until set.
        /// </summary>
        public static readonly DependencyProperty IsClassConfidenceShownProperty =
            DependencyProperty.Register("IsClassConfidenceShown", typeof(bool), typeof(ExpandedEventView));

        public bool IsClassConfidenceShown
        {
            get => (bool)GetValue(IsClassConfidenceShownProperty);
            set => SetValue(IsClassConfidenceShownProperty, value);
        }

        #endregion

    }
}
