/*
 * A display control that exposes five dependency properties: three integers (Capacity,
 * InStatistic, OutStatistic) and two flags for whether the in and out figures are visible. None
 * has a change callback, coercion or validation. The class therefore only holds values for binding
 * and never checks or derives them. The constructor just loads the XAML.
 */
using Catel;
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Configurator.Views.Misc
{
    /// <summary>
    /// Логика взаимодействия для VideoServerAdapterStatisticSimpleView.xaml
    /// </summary>
    public partial class VideoServerAdapterStatisticSimpleView : UserControl
    {
        #region Constructors

        public VideoServerAdapterStatisticSimpleView()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The identifier fields are private, so other code reads and sets these values only
        /// through the CLR wrapper properties or by registered name, as in a binding path.
        /// </summary>
        private static readonly DependencyProperty CapacityProperty =
            DependencyProperty.Register(nameof(Capacity), typeof(int), typeof(VideoServerAdapterStatisticSimpleView),
            new UIPropertyMetadata(0));

        private static readonly DependencyProperty InStatisticProperty =
            DependencyProperty.Register(nameof(InStatistic), typeof(int), typeof(VideoServerAdapterStatisticSimpleView),
            new UIPropertyMetadata(0));

        private static readonly DependencyProperty OutStatisticProperty =
            DependencyProperty.Register(nameof(OutStatistic), typeof(int), typeof(VideoServerAdapterStatisticSimpleView),
            new UIPropertyMetadata(0));

        /// <summary>
        /// Both visibility flags start as true and stay so until a caller sets them otherwise.
        /// </summary>
        private static readonly DependencyProperty IsInStatisticVisibleProperty =
            DependencyProperty.Register(nameof(IsInStatisticVisible), typeof(bool), typeof(VideoServerAdapterStatisticSimpleView),
            new UIPropertyMetadata(true));

        private static readonly DependencyProperty IsOutStatisticVisibleProperty =
            DependencyProperty.Register(nameof(IsOutStatisticVisible), typeof(bool), typeof(VideoServerAdapterStatisticSimpleView),
            new UIPropertyMetadata(true));

        /// <summary>
        /// The wrappers only cast GetValue and call SetValue; any int is accepted, negatives
        /// included, since no validation callback is registered.
        /// </summary>
        public int Capacity
        {
            get => (int) GetValue(CapacityProperty);
            set => SetValue(CapacityProperty, value);
        }

        public int InStatistic
        {
            get => (int) GetValue(InStatisticProperty);
            set => SetValue(InStatisticProperty, value);
        }

        public int OutStatistic
        {
            get => (int) GetValue(OutStatisticProperty);
            set => SetValue(OutStatisticProperty, value);
        }

        public bool IsInStatisticVisible
        {
            get => (bool) GetValue(IsInStatisticVisibleProperty);
            set => SetValue(IsInStatisticVisibleProperty, value);
        }

        public bool IsOutStatisticVisible
        {
            get => (bool) GetValue(IsOutStatisticVisibleProperty);
            set => SetValue(IsOutStatisticVisibleProperty, value);
        }

        #endregion
    }
}
