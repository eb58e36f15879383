/*
 * A display control that stores eleven dependency properties and has no other logic. They are
 * three integer counters (Capacity, InStatistic, OutStatistic), four strings (MAC, IP, Mask,
 * Gateway) and four visibility flags. It repeats the five properties of
 * VideoServerAdapterStatisticSimpleView under separate registrations owned by this type, so a
 * value set on one control never appears on the other. No property has a callback, coercion or
 * validation, so whatever a caller sets or binds is held exactly as given.
 */
using Catel;
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Configurator.Views.Misc
{
    /// <summary>
    /// Логика взаимодействия для VideoServerAdapterStatisticView.xaml.
    /// </summary>
    public partial class VideoServerAdapterStatisticView : UserControl
    {
        #region Constructors

        public VideoServerAdapterStatisticView()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Private identifier fields: outside code reaches these values only through the wrapper
        /// properties or by registered name in a binding.
        /// </summary>
        private static readonly DependencyProperty CapacityProperty =
            DependencyProperty.Register(nameof(Capacity), typeof(int), typeof(VideoServerAdapterStatisticView),
            new UIPropertyMetadata(0));

        private static readonly DependencyProperty InStatisticProperty =
            DependencyProperty.Register(nameof(InStatistic), typeof(int), typeof(VideoServerAdapterStatisticView),
            new UIPropertyMetadata(0));

        private static readonly DependencyProperty OutStatisticProperty =
            DependencyProperty.Register(nameof(OutStatistic), typeof(int), typeof(VideoServerAdapterStatisticView),
            new UIPropertyMetadata(0));

        /// <summary>
        /// Both statistic flags default to true.
        /// </summary>
        private static readonly DependencyProperty IsInStatisticVisibleProperty =
            DependencyProperty.Register(nameof(IsInStatisticVisible), typeof(bool), typeof(VideoServerAdapterStatisticView),
            new UIPropertyMetadata(true));

        private static readonly DependencyProperty IsOutStatisticVisibleProperty =
            DependencyProperty.Register(nameof(IsOutStatisticVisible), typeof(bool), typeof(VideoServerAdapterStatisticView),
            new UIPropertyMetadata(true));

        /// <summary>
        /// The four string properties are registered without metadata, so each reads as null until
        /// something sets it.
        /// </summary>
        private static readonly DependencyProperty MACProperty =
            DependencyProperty.Register(nameof(MAC), typeof(string), typeof(VideoServerAdapterStatisticView));

        private static readonly DependencyProperty IPProperty =
            DependencyProperty.Register(nameof(IP), typeof(string), typeof(VideoServerAdapterStatisticView));

        private static readonly DependencyProperty MaskProperty =
            DependencyProperty.Register(nameof(Mask), typeof(string), typeof(VideoServerAdapterStatisticView));

        private static readonly DependencyProperty GatewayProperty =
            DependencyProperty.Register(nameof(Gateway), typeof(string), typeof(VideoServerAdapterStatisticView));

        /// <summary>
        /// IsIPVisible defaults to true while IsGatewayVisible defaults to false, so when neither
        /// is set, IP counts as visible and Gateway as hidden.
        /// </summary>
        private static readonly DependencyProperty IsIPVisibleProperty =
            DependencyProperty.Register(nameof(IsIPVisible), typeof(bool), typeof(VideoServerAdapterStatisticView),
            new UIPropertyMetadata(true));

        private static readonly DependencyProperty IsGatewayVisibleProperty =
            DependencyProperty.Register(nameof(IsGatewayVisible), typeof(bool), typeof(VideoServerAdapterStatisticView),
            new UIPropertyMetadata(false));

        /// <summary>
        /// The int and bool casts in these wrappers always meet values of the registered type,
        /// because every such property has a non-null default of that type.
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

        /// <summary>
        /// The string wrappers return null until a value is set, matching the registration above.
        /// </summary>
        public string MAC
        {
            get => (string) GetValue(MACProperty);
            set => SetValue(MACProperty, value);
        }

        public string IP
        {
            get => (string) GetValue(IPProperty);
            set => SetValue(IPProperty, value);
        }

        public string Mask
        {
            get => (string) GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }

        public string Gateway
        {
            get => (string) GetValue(GatewayProperty);
            set => SetValue(GatewayProperty, value);
        }

        public bool IsIPVisible
        {
            get => (bool) GetValue(IsIPVisibleProperty);
            set => SetValue(IsIPVisibleProperty, value);
        }

        public bool IsGatewayVisible
        {
            get => (bool) GetValue(IsGatewayVisibleProperty);
            set => SetValue(IsGatewayVisibleProperty, value);
        }

        #endregion
    }
}
