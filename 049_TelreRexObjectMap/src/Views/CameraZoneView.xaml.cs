/*
 * Holds a zone's points, editing flags, colour and scale for its XAML. Its only logic is to keep
 * ZoneStrokeThickness at 0.8 times Scale.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace TelreRex.ObjectMap.Views
{
    public partial class CameraZoneView : UserControl
    {
        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register("Points", typeof(ObservableCollection<NotifyPoint>), typeof(CameraZoneView), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsEditingProperty =
           DependencyProperty.Register("IsEditing", typeof(bool), typeof(CameraZoneView), new PropertyMetadata(false));

        public static readonly DependencyProperty EditingModeProperty =
           DependencyProperty.Register("EditingMode", typeof(bool), typeof(CameraZoneView), new PropertyMetadata(false));

        public static readonly DependencyProperty ScaleProperty =
          DependencyProperty.Register("Scale", typeof(double), typeof(CameraZoneView), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ColorProperty =
           DependencyProperty.Register("Color", typeof(SolidColorBrush), typeof(CameraZoneView), new PropertyMetadata(null));

        /// <summary>
        /// Recomputed from Scale on every Scale change, so a value set directly on this property is
        /// overwritten by the next change. It stays at 0 until Scale first changes.
        /// </summary>
        public static readonly DependencyProperty ZoneStrokeThicknessProperty =
           DependencyProperty.Register("ZoneStrokeThickness", typeof(double), typeof(CameraZoneView), new PropertyMetadata(0.0));
        public ObservableCollection<NotifyPoint> Points
        {
            get { return (ObservableCollection<NotifyPoint>)GetValue(PointsProperty); }
            set { SetValue(PointsProperty, value); }
        }

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        public bool EditingMode
        {
            get { return (bool)GetValue(EditingModeProperty); }
            set { SetValue(EditingModeProperty, value); }
        }

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public double ZoneStrokeThickness
        {
            get { return (double)GetValue(ZoneStrokeThicknessProperty); }
            set { SetValue(ZoneStrokeThicknessProperty, value); }
        }

        public SolidColorBrush Color
        {
            get { return (SolidColorBrush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public CameraZoneView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This override runs for every dependency property change on the control, so it filters
        /// for Scale. For example, a Scale of 2.5 gives a stroke thickness of 2.0.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == ScaleProperty)
            {
                this.ZoneStrokeThickness = this.Scale * 0.8;
            }
        }
    }
}
