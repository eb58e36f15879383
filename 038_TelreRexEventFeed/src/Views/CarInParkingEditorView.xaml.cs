/*
 * Code-behind for a Catel user control that loads its XAML and carries one bindable double,
 * OpacityBackground.
 */
using System.Windows;
using Catel.Windows.Controls;

namespace TelreRex.EventFeed.Views
{
    /// <summary>
    /// Interaction logic for CarInParkingEditorView.xaml
    /// </summary>
    public partial class CarInParkingEditorView : UserControl
    {
        /// <summary>
        /// Until set or bound, OpacityBackground reads 0.75, the default given in this
        /// registration.
        /// </summary>
        public static readonly DependencyProperty OpacityBackgroundProperty = DependencyProperty.Register(
            nameof(OpacityBackground), typeof(double), typeof(CarInParkingEditorView), new PropertyMetadata(0.75000));

        public CarInParkingEditorView()
        {
            InitializeComponent();
        }

        public double OpacityBackground
        {
            get { return (double)GetValue(OpacityBackgroundProperty); }
            set { SetValue(OpacityBackgroundProperty, value); }
        }
    }
}
