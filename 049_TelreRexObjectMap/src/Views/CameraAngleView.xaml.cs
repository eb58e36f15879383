/*
 * Draws a camera viewing angle as a four-point polygon and lets the user resize it with two drag
 * thumbs. Dragging a thumb writes AngleWidth and AngleDistance through SetCurrentValue. The coerce
 * callbacks clamp each value to its Min/Max pair, and the change callbacks rebuild Points.
 * Assigning Points then repositions the thumbs, and a Scale change rebuilds both the points and
 * AngleLine. The Min/Max bounds are read only when a width or distance is coerced, and those bound
 * properties have no callbacks. So changing a bound does not by itself re-clamp the current width
 * or distance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelreRex.ObjectMap.Views
{
    public partial class CameraAngleView : UserControl
    {
        /// <summary>
        /// Only the class can assign this, through the private setter. The default is null, so
        /// SetPositionThumbs does nothing until CalculatePoints has run at least once.
        /// </summary>
        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register("Points", typeof(PointCollection), typeof(CameraAngleView), new FrameworkPropertyMetadata(null, OnPointsChanged));

        /// <summary>
        /// Changing this repositions the thumbs. While it keeps its default of 0, SetPositionThumbs
        /// returns early and the thumbs stay where the layout placed them.
        /// </summary>
        public static readonly DependencyProperty ThumbEllipseSizeProperty =
            DependencyProperty.Register("ThumbEllipseSize", typeof(double), typeof(CameraAngleView), new FrameworkPropertyMetadata(0.0, OnThumbEllipseSizeChanged));

        /// <summary>
        /// Upper bound read by CoerceAngleDistance. With both bounds left at 0, every distance
        /// coerces to 0, and Math.Clamp throws if a minimum ends up above its maximum.
        /// </summary>
        public static readonly DependencyProperty MaxAngleDistanceProperty =
            DependencyProperty.Register("MaxAngleDistance", typeof(double), typeof(CameraAngleView), new PropertyMetadata(0.0));

        public static readonly DependencyProperty MinAngleDistanceProperty =
           DependencyProperty.Register("MinAngleDistance", typeof(double), typeof(CameraAngleView), new PropertyMetadata(0.0));

        public static readonly DependencyProperty MaxAngleWidthProperty =
           DependencyProperty.Register("MaxAngleWidth", typeof(double), typeof(CameraAngleView), new PropertyMetadata(0.0));

        public static readonly DependencyProperty MinAngleWidthProperty =
           DependencyProperty.Register("MinAngleWidth", typeof(double), typeof(CameraAngleView), new PropertyMetadata(0.0));

        public static readonly DependencyProperty AngleProperty =
           DependencyProperty.Register("Angle", typeof(double), typeof(CameraAngleView), new PropertyMetadata(0.0));

        /// <summary>
        /// Binds two-way by default, so widths changed by dragging flow back to the bound source.
        /// CoerceAngleWidth clamps each new value before OnAngleWidthChanged sees it.
        /// </summary>
        public static readonly DependencyProperty AngleWidthProperty =
           DependencyProperty.Register("AngleWidth", typeof(double), typeof(CameraAngleView),
           new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnAngleWidthChanged, CoerceAngleWidth));

        public static readonly DependencyProperty AngleDistanceProperty =
           DependencyProperty.Register("AngleDistance", typeof(double), typeof(CameraAngleView),
           new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnAngleDistanceChanged, CoerceAngleDistance));

        public static readonly DependencyProperty IsEditingProperty =
           DependencyProperty.Register("IsEditing", typeof(bool), typeof(CameraAngleView), new PropertyMetadata(false));

        public static readonly DependencyProperty IsEditableProperty =
           DependencyProperty.Register("IsEditable", typeof(bool), typeof(CameraAngleView), new PropertyMetadata(false));

        /// <summary>
        /// OnScaleChanged recomputes both Points and AngleLine whenever the scale changes.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty =
          DependencyProperty.Register("Scale", typeof(double), typeof(CameraAngleView), new PropertyMetadata(0.0, OnScaleChanged));

        public static readonly DependencyProperty ColorProperty =
           DependencyProperty.Register("Color", typeof(SolidColorBrush), typeof(CameraAngleView), new PropertyMetadata(null));

        /// <summary>
        /// Written only by CalculatePoints as AngleWidth plus 10 times Scale, so the drawn shape is
        /// wider than the edited width.
        /// </summary>
        public static readonly DependencyProperty DisplayedAngleWidthProperty =
           DependencyProperty.Register("DisplayedAngleWidth", typeof(double), typeof(CameraAngleView), new PropertyMetadata(0.0));

        public static readonly DependencyProperty DisplayedAngleDistanceProperty =
          DependencyProperty.Register("DisplayedAngleDistance", typeof(double), typeof(CameraAngleView), new PropertyMetadata(0.0));

        /// <summary>
        /// Written only by CalculateAngleLine as half of Scale.
        /// </summary>
        public static readonly DependencyProperty AngleLineProperty =
          DependencyProperty.Register("AngleLine", typeof(double), typeof(CameraAngleView), new PropertyMetadata(0.0));

        #region Thumb
        private static void OnThumbEllipseSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CameraAngleView instance = (CameraAngleView)d;

            instance.SetPositionThumbs();
        }
        #endregion

        #region AngleWidth
        /// <summary>
        /// Rebuilding Points assigns a new collection, which fires OnPointsChanged and moves the
        /// thumbs to match the new width.
        /// </summary>
        private static void OnAngleWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CameraAngleView instance = (CameraAngleView)d;

            instance.CalculatePoints();
        }


        /// <summary>
        /// Clamps into [MinAngleWidth, MaxAngleWidth]; for example, with bounds 10 and 90, a value
        /// of 120 becomes 90.
        /// </summary>
        private static Object CoerceAngleWidth(DependencyObject d, Object value)
        {
            CameraAngleView instance = (CameraAngleView)d;

            return Math.Clamp((double)value, instance.MinAngleWidth, instance.MaxAngleWidth);
        }
        #endregion

        #region Distance

        private static void OnAngleDistanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CameraAngleView instance = (CameraAngleView)d;

            instance.CalculatePoints();
        }

        private static Object CoerceAngleDistance(DependencyObject d, Object value)
        {
            CameraAngleView instance = (CameraAngleView)d;

            return Math.Clamp((double)value, instance.MinAngleDistance, instance.MaxAngleDistance);
        }
        #endregion

        #region Setters

        /// <summary>
        /// SetCurrentValue changes the effective value without replacing the property's value
        /// source, so a binding on AngleWidth survives a drag and still receives the new value.
        /// </summary>
        private void SetAngleWidth(Object value)
        {
            SetCurrentValue(AngleWidthProperty, value);
        }

        private void SetAngleDistance(Object value)
        {
            SetCurrentValue(AngleDistanceProperty, value);
        }

        #endregion

        public double AngleWidth
        {
            get { return (double)GetValue(AngleWidthProperty); }
            set { SetValue(AngleWidthProperty, value); }
        }

        public double AngleDistance
        {
            get { return (double)GetValue(AngleDistanceProperty); }
            set { SetValue(AngleDistanceProperty, value); }
        }

        public double MaxAngleDistance
        {
            get { return (double)GetValue(MaxAngleDistanceProperty); }
            set { SetValue(MaxAngleDistanceProperty, value); }
        }

        public double MinAngleDistance
        {
            get { return (double)GetValue(MinAngleDistanceProperty); }
            set { SetValue(MinAngleDistanceProperty, value); }
        }

        public double MaxAngleWidth
        {
            get { return (double)GetValue(MaxAngleWidthProperty); }
            set { SetValue(MaxAngleWidthProperty, value); }
        }

        public double MinAngleWidth
        {
            get { return (double)GetValue(MinAngleWidthProperty); }
            set { SetValue(MinAngleWidthProperty, value); }
        }

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        public PointCollection Points
        {
            get { return (PointCollection)GetValue(PointsProperty); }
            private set { SetValue(PointsProperty, value); }
        }

        public double ThumbEllipseSize
        {
            get { return (double)GetValue(ThumbEllipseSizeProperty); }
            set { SetValue(ThumbEllipseSizeProperty, value); }
        }

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public SolidColorBrush Color
        {
            get { return (SolidColorBrush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public double DisplayedAngleWidth
        {
            get { return (double)GetValue(DisplayedAngleWidthProperty); }
            set { SetValue(DisplayedAngleWidthProperty, value); }
        }

        public double AngleLine
        {
            get { return (double)GetValue(AngleLineProperty); }
            set { SetValue(AngleLineProperty, value); }
        }

        public double DisplayedAngleDistance
        {
            get { return (double)GetValue(DisplayedAngleDistanceProperty); }
            set { SetValue(DisplayedAngleDistanceProperty, value); }
        }


        public CameraAngleView()
        {
            InitializeComponent();
        }

        private void CalculatePoints()
        {
            // Worked example: with Scale 2, AngleWidth 40 and AngleDistance 100, the displayed
            // width is 60 and the displayed distance is 120.
            this.DisplayedAngleWidth = this.AngleWidth + 10.0 * this.Scale;
            this.DisplayedAngleDistance = 10.0 * this.Scale + this.AngleDistance;

            // With Scale 2, both near points sit at X 12.2. Their Y values are 35 and 25, which
            // straddle the centre line at half the displayed width (30).
            double topLeftX = 5.4 * Scale + 1.4;
            double topLeftY = (this.DisplayedAngleWidth) / 2 + 2.5 * Scale;

            double bottomLeftX = 5.4 * Scale + 1.4;
            double bottomLeftY = (this.DisplayedAngleWidth) / 2 - 2.5 * Scale;

            var points = new PointCollection();
            points.Add(new Point(topLeftX, topLeftY));
            points.Add(new Point(bottomLeftX, bottomLeftY));
            // The far edge spans the full displayed width at X 120, from Y 0 to Y 60 in the
            // example.
            points.Add(new Point(this.DisplayedAngleDistance, 0));
            points.Add(new Point(this.DisplayedAngleDistance, this.DisplayedAngleWidth));

            // A fresh collection is assigned each time because editing the existing one would not
            // raise the dependency property change, and OnPointsChanged would never reposition the
            // thumbs.
            Points = points;
        }

        private void CalculateAngleLine()
        {
            AngleLine = Scale / 2;
        }

        private static void OnPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CameraAngleView instance = (CameraAngleView)d;

            instance.SetPositionThumbs();
        }

        private static void OnScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CameraAngleView instance = (CameraAngleView)d;

            instance.CalculatePoints();
            instance.CalculateAngleLine();
        }

        private void SetPositionThumbs()
        {
            // Thumb positions use the raw AngleWidth and AngleDistance centred on Y 0, not the
            // displayed values.
            if (this.Points == null || this.ThumbEllipseSize == 0)
            {
                return;
            }

            // With AngleWidth 40, AngleDistance 100 and ThumbEllipseSize 8, the top thumb goes to
            // Top -24 and Left 96. That puts its centre at (100, -20).
            Canvas.SetTop(TopThumb, -this.AngleWidth / 2 - this.ThumbEllipseSize / 2);
            Canvas.SetLeft(TopThumb, this.AngleDistance - this.ThumbEllipseSize / 2);

            // The bottom thumb mirrors the top thumb. In the same example it goes to Top 16, so
            // its centre is at (100, 20).
            Canvas.SetTop(BottomThumb, this.AngleWidth / 2 - this.ThumbEllipseSize / 2);
            Canvas.SetLeft(BottomThumb, this.AngleDistance - this.ThumbEllipseSize / 2);
        }

        private void Top_OnDragDelta(Object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            this.ResizePolygon(e.HorizontalChange, e.VerticalChange);
        }

        private void Bottom_OnDragDelta(Object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // The vertical change is negated so that dragging the bottom thumb downward widens the
            // angle, just as dragging the top thumb upward does.
            this.ResizePolygon(e.HorizontalChange, -e.VerticalChange);
        }

        private void ResizePolygon(double dx, double dy)
        {
            // Width changes by twice the vertical drag because the shape is symmetric about its
            // centre line. A top-thumb drag of -5 adds 10 to the width. Each setter is coerced and
            // rebuilds Points separately, so one drag step rebuilds the polygon twice.
            SetAngleWidth(AngleWidth - 2 * dy);
            SetAngleDistance(AngleDistance + dx);
        }
    }
}
