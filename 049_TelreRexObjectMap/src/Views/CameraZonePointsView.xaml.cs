/*
 * Edits a camera zone as a list of NotifyPoint objects, each moved by its own drag thumb. The
 * control watches the bound ObservableCollection. Whenever the collection is replaced or its
 * contents change, HideMidpoints and HideContextMenu are recomputed by comparing the count with
 * MaxPointsCount and MinPointsCount. Dragging a thumb moves its point by the drag delta times
 * Scale, checked separately on each axis. A move on an axis is kept only if that coordinate stays
 * strictly inside plus or minus MaxZoneDistance times Scale.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Catel.MVVM;

namespace TelreRex.ObjectMap.Views
{
    public partial class CameraZonePointsView : UserControl
    {
        /// <summary>
        /// Has no metadata callback. Subscription to the collection and the initial flag values are
        /// handled in OnPropertyChanged instead.
        /// </summary>
        public static readonly DependencyProperty PointsProperty =
          DependencyProperty.Register("Points", typeof(ObservableCollection<NotifyPoint>), typeof(CameraZonePointsView), new PropertyMetadata(null));

        public static readonly DependencyProperty ThumbEllipseSizeProperty =
           DependencyProperty.Register("ThumbEllipseSize", typeof(double), typeof(CameraZonePointsView), new FrameworkPropertyMetadata(0.0));

        public static readonly DependencyProperty MaxZoneDistanceProperty =
           DependencyProperty.Register("MaxZoneDistance", typeof(double), typeof(CameraZonePointsView), new PropertyMetadata(0.0));

        /// <summary>
        /// The default of 0 makes HideMidpoints true for any count until a real maximum is set.
        /// </summary>
        public static readonly DependencyProperty MaxPointsCountProperty =
           DependencyProperty.Register("MaxPointsCount", typeof(int), typeof(CameraZonePointsView), new PropertyMetadata(0));

        /// <summary>
        /// With the default of 0, HideContextMenu is true only when the collection is empty.
        /// </summary>
        public static readonly DependencyProperty MinPointsCountProperty =
           DependencyProperty.Register("MinPointsCount", typeof(int), typeof(CameraZonePointsView), new PropertyMetadata(0));

        public static readonly DependencyProperty IsEditableProperty =
           DependencyProperty.Register("IsEditable", typeof(bool), typeof(CameraZonePointsView), new PropertyMetadata(false));

        public static readonly DependencyProperty HideMidpointsProperty =
           DependencyProperty.Register("HideMidpoints", typeof(bool), typeof(CameraZonePointsView), new PropertyMetadata(false)); 
        
        public static readonly DependencyProperty HideContextMenuProperty =
           DependencyProperty.Register("HideContextMenu", typeof(bool), typeof(CameraZonePointsView), new PropertyMetadata(false));

        public static readonly DependencyProperty ScaleProperty =
          DependencyProperty.Register("Scale", typeof(double), typeof(CameraZonePointsView), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ColorProperty =
           DependencyProperty.Register("Color", typeof(SolidColorBrush), typeof(CameraZonePointsView), new PropertyMetadata(null));

        public static readonly DependencyProperty RemovePointsCommandProperty =
          DependencyProperty.Register("RemovePointsCommand", typeof(Catel.MVVM.Command<NotifyPoint>), typeof(CameraZonePointsView), new PropertyMetadata(null));

        public int MaxPointsCount
        {
            get { return (int)GetValue(MaxPointsCountProperty); }
            set { SetValue(MaxPointsCountProperty, value); }
        }

        public int MinPointsCount
        {
            get { return (int)GetValue(MinPointsCountProperty); }
            set { SetValue(MinPointsCountProperty, value); }
        }

        public double MaxZoneDistance
        {
            get { return (double)GetValue(MaxZoneDistanceProperty); }
            set { SetValue(MaxZoneDistanceProperty, value); }
        }

        public ObservableCollection<NotifyPoint> Points
        {
            get { return (ObservableCollection<NotifyPoint>)GetValue(PointsProperty); }
            set { SetValue(PointsProperty, value); }
        }

        public double ThumbEllipseSize
        {
            get { return (double)GetValue(ThumbEllipseSizeProperty); }
            set { SetValue(ThumbEllipseSizeProperty, value); }
        }

        public bool HideMidpoints
        {
            get { return (bool)GetValue(HideMidpointsProperty); }
            set { SetValue(HideMidpointsProperty, value); }
        }

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        public bool HideContextMenu
        {
            get { return (bool)GetValue(HideContextMenuProperty); }
            set { SetValue(HideContextMenuProperty, value); }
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

        public Catel.MVVM.Command<NotifyPoint> RemovePointsCommand
        {
            get { return (Catel.MVVM.Command<NotifyPoint>)GetValue(RemovePointsCommandProperty); }
            set { SetValue(RemovePointsCommandProperty, value); }
        }


        public CameraZonePointsView()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == PointsProperty)
            {
                // Detaching from the previous collection keeps a replaced list from still updating
                // this control's flags.
                if (e.OldValue is INotifyCollectionChanged oldCollection)
                {
                    oldCollection.CollectionChanged -= PointsOnCollectionChanged;
                }

                // If the new value is null, the handler is not attached and both flags keep
                // whatever values they had before.
                if (e.NewValue is INotifyCollectionChanged newCollection)
                {
                    newCollection.CollectionChanged += PointsOnCollectionChanged;
                    // For example, with MaxPointsCount 8 and MinPointsCount 3, eight points hide
                    // the midpoints. Three points hide the context menu.
                    this.HideMidpoints = Points.Count >= MaxPointsCount;
                    this.HideContextMenu = Points.Count <= MinPointsCount;
                }
            }
        }

        /// <summary>
        /// Reads the Points property rather than sender; both are the same collection because the
        /// handler is attached only to the current Points.
        /// </summary>
        private void PointsOnCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            this.HideMidpoints = Points.Count >= MaxPointsCount;
            this.HideContextMenu = Points.Count <= MinPointsCount;
        }

        private void OnDragDelta(Object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Drag events from anything other than a Thumb are ignored. The cast below throws if a
            // thumb's DataContext is not a NotifyPoint.
            System.Windows.Controls.Primitives.Thumb thumb = sender as System.Windows.Controls.Primitives.Thumb;
            if (thumb == null)
            {
                return;
            }

            NotifyPoint dataContext = (NotifyPoint)thumb.DataContext;
            // The limit scales with Scale. With Scale 2 and MaxZoneDistance 50 the limit is 100,
            // so X 95 plus a change of 3 (times 2) gives 101 and is rejected. Because the test is
            // strict, a coordinate exactly at the limit is rejected too.
            bool canResizeByHorizontal = Math.Abs(dataContext.X + e.HorizontalChange * Scale) < MaxZoneDistance * Scale;
            bool canResizeByVertical = Math.Abs(dataContext.Y + e.VerticalChange * Scale) < MaxZoneDistance * Scale;

            // Each axis is accepted or rejected on its own, so a drag blocked on X can still move
            // Y.
            dataContext.X = canResizeByHorizontal ? dataContext.X + e.HorizontalChange * Scale : dataContext.X;
            dataContext.Y = canResizeByVertical ? dataContext.Y + e.VerticalChange * Scale : dataContext.Y;
            // Cleared on every drag, even when both axes were rejected and the point did not move.
            dataContext.IsMiddle = false;
        }
    }
}
