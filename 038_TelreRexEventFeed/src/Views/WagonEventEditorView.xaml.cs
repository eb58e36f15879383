/*
 * Code-behind for the wagon event editor view, adding one bindable double, OpacityBackground, for
 * its XAML to use.
 */
namespace TelreRex.EventFeed.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for WagonEventEditorView.xaml
    /// </summary>
    public partial class WagonEventEditorView : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults to 0.75; no validation is registered, so values outside the range 0 to 1 are
        /// stored as given.
        /// </summary>
        public static readonly DependencyProperty OpacityBackgroundProperty =
            DependencyProperty.Register(nameof(OpacityBackground), typeof(double), typeof(WagonEventEditorView),
                new PropertyMetadata(0.75));

        public double OpacityBackground
        {
            get => (double)GetValue(OpacityBackgroundProperty);
            set => SetValue(OpacityBackgroundProperty, value);
        }
        #endregion

        #region Constructors

        public WagonEventEditorView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
