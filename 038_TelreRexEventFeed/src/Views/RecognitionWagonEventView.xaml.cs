/*
 * Code-behind for the recognition wagon event view that adds three dependency properties: the
 * selected event, an events size and a compact flag. The hosting XAML can bind to them. None of
 * them registers a change callback, and no code here reads them, so they carry values only for
 * bindings.
 */
namespace TelreRex.EventFeed.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using Client.ViewModels;

    /// <summary>
    /// Interaction logic for RecognitionWagonEventView.xaml
    /// </summary>
    public partial class RecognitionWagonEventView : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults to null until a binding or caller supplies an event.
        /// </summary>
        public static readonly DependencyProperty SelectedEventProperty =
            DependencyProperty.Register(nameof(SelectedEvent),
                typeof(WagonNumberEventViewModel), typeof(RecognitionWagonEventView),
                new PropertyMetadata(null));

        public WagonNumberEventViewModel SelectedEvent
        {
            get => (WagonNumberEventViewModel)GetValue(SelectedEventProperty);
            set => SetValue(SelectedEventProperty, value);
        }

        /// <summary>
        /// An int defaulting to 0; the registration adds no coercion or validation, so any int,
        /// negative ones included, is stored as given.
        /// </summary>
        public static readonly DependencyProperty EventsSizeProperty =
            DependencyProperty.Register(nameof(EventsSize),
                typeof(int), typeof(RecognitionWagonEventView),
                new PropertyMetadata(0));

        public int EventsSize
        {
            get => (int)GetValue(EventsSizeProperty);
            set => SetValue(EventsSizeProperty, value);
        }

        /// <summary>
        /// Defaults to false until set or bound.
        /// </summary>
        public static readonly DependencyProperty CompactViewProperty =
            DependencyProperty.Register(nameof(CompactView),
                typeof(bool), typeof(RecognitionWagonEventView),
                new PropertyMetadata(false));

        public bool CompactView
        {
            get => (bool)GetValue(CompactViewProperty);
            set => SetValue(CompactViewProperty, value);
        }
        #endregion
        #region Constructors

        public RecognitionWagonEventView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
