/*
 * Code-behind for a header control that loads its XAML and exposes six dependency properties: two
 * boolean switches, a label, a text filter, an activation flag and a text alignment. Each CLR
 * property only wraps GetValue and SetValue. Bindings, styles and the markup therefore read and
 * write the values through the property system. The class itself runs no logic when any of them
 * changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// Interaction logic for DataGridHeaderFilter.xaml
    /// </summary>
    public partial class DataGridHeaderFilter : UserControl
    {
        public DataGridHeaderFilter()
        {
            // Loads the compiled XAML, so named parts of the markup exist only after this call.
            InitializeComponent();
        }

        #region Country Property

        /// <summary>
        /// The registered name must equal the wrapper's name for XAML and bindings to resolve it.
        /// The default is false, so a header that never sets this reads false.
        /// </summary>
        public static readonly DependencyProperty CountryControlProperty =
            DependencyProperty.Register("CountryControl", typeof(bool),
            typeof(DataGridHeaderFilter), new PropertyMetadata(false));

        /// <summary>
        /// WPF bindings call SetValue directly and skip this wrapper, so logic added to the setter
        /// would not run for bound values. The same holds for every wrapper here.
        /// </summary>
        public bool CountryControl
        {
            get => (bool)GetValue(CountryControlProperty);
            set => SetValue(CountryControlProperty, value);
        }

        #endregion

        #region Lpc Property

        public static readonly DependencyProperty LicensePlateCharControlProperty =
            DependencyProperty.Register("LicensePlateCharControl", typeof(bool),
            typeof(DataGridHeaderFilter), new PropertyMetadata(false));

        public bool LicensePlateCharControl
        {
            get => (bool)GetValue(LicensePlateCharControlProperty);
            set => SetValue(LicensePlateCharControlProperty, value);
        }

        #endregion

        #region Label Property

        /// <summary>
        /// The default is null rather than an empty label, so anything reading Label must handle
        /// null.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string),
            typeof(DataGridHeaderFilter), new PropertyMetadata(null));


        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        #endregion

        #region Filter Property

        /// <summary>
        /// The text filter also starts as null until something assigns or binds it.
        /// </summary>
        public static readonly DependencyProperty TextFilterProperty =
            DependencyProperty.Register("TextFilter", typeof(string),
            typeof(DataGridHeaderFilter), new PropertyMetadata(null));

        public string TextFilter
        {
            get => (string)GetValue(TextFilterProperty);
            set => SetValue(TextFilterProperty, value);
        }

        #endregion

        #region ActivateFilter Property

        /// <summary>
        /// The filter activation flag is off by default.
        /// </summary>
        public static readonly DependencyProperty ActivateFilterProperty =
            DependencyProperty.Register("ActivateFilter", typeof(bool),
            typeof(DataGridHeaderFilter), new PropertyMetadata(false));

        public bool ActivateFilter
        {
            get => (bool)GetValue(ActivateFilterProperty);
            set => SetValue(ActivateFilterProperty, value);
        }

        #endregion


        #region TextAlignment Property

        /// <summary>
        /// Without an explicit value the alignment is TextAlignment.Left.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment),
                typeof(DataGridHeaderFilter), new PropertyMetadata(TextAlignment.Left));

        public TextAlignment TextAlignment
        {
            get => (TextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        #endregion

    }
}
