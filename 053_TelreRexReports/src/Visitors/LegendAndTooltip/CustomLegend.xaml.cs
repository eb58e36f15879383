/*
 * Custom LiveCharts legend control: the chart assigns the Series list through IChartLegend, the
 * setter raises PropertyChanged, and the XAML, bound to the control itself, redraws its entries.
 * Layout and bullet size come from dependency properties so a host can set or bind them.
 */
using LiveCharts.Wpf;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Reports.Visitors.LegendAndTooltip
{
    public partial class CustomLegend : IChartLegend
    {
        public CustomLegend()
        {
            InitializeComponent();
            // Makes the control its own binding source, so the XAML binds to Series and the
            // dependency properties without a separate view model.
            DataContext = this;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        #region Public Properties

        /// <summary>
        /// Plain CLR property: notification is raised on every assignment, even of the same list,
        /// but changes made inside the list are not reported.
        /// </summary>
        public List<SeriesViewModel>? Series
        {
            get => _series;
            set
            {
                _series = value;
                OnPropertyChanged(nameof(Series));
            }
        }

        /// <summary>
        /// Nullable with a default of null, so a host can leave it unset and let another value
        /// decide the layout.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(nameof(Orientation), typeof(Orientation?), typeof(CustomLegend),
                new PropertyMetadata(null));

        public Orientation? Orientation
        {
            get => (Orientation?)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// Non-nullable, defaulting to Horizontal.
        /// </summary>
        public static readonly DependencyProperty InternalOrientationProperty =
            DependencyProperty.Register(nameof(InternalOrientation), typeof(Orientation), typeof(CustomLegend),
                new PropertyMetadata(System.Windows.Controls.Orientation.Horizontal));

        public Orientation InternalOrientation
        {
            get => (Orientation)GetValue(InternalOrientationProperty);
            set => SetValue(InternalOrientationProperty, value);
        }

        /// <summary>
        /// Defaults to 15 device-independent units.
        /// </summary>
        public static readonly DependencyProperty BulletSizeProperty =
            DependencyProperty.Register(nameof(BulletSize), typeof(double), typeof(CustomLegend),
                new PropertyMetadata(15d));

        public double BulletSize
        {
            get => (double)GetValue(BulletSizeProperty);
            set => SetValue(BulletSizeProperty, value);
        }

        #endregion

        #region Protected Methods

        protected virtual void OnPropertyChanged(string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Private Variables

        private List<SeriesViewModel>? _series;

        #endregion
    }
}
