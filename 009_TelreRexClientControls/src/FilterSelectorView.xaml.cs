/*
 * Code-behind for a filter selector that loads its XAML and exposes the caption shown for an "all"
 * element.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// Interaction logic for FilterSelectorView.xaml
    /// </summary>
    public partial class FilterSelectorView : UserControl
    {
        public FilterSelectorView()
        {
            InitializeComponent();
        }

        #region AllElementCaption Property

        /// <summary>
        /// Registered without metadata, so the caption is null until set.
        /// </summary>
        public static readonly DependencyProperty AllElementCaptionProperty =
            DependencyProperty.Register(nameof(AllElementCaption), typeof(string), typeof(FilterSelectorView));

        public string AllElementCaption
        {
            get => (string)GetValue(AllElementCaptionProperty);
            set => SetValue(AllElementCaptionProperty, value);
        }

        #endregion

    }
}
