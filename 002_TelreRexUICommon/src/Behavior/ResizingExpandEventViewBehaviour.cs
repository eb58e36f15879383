/*
 * Sizes a FrameworkElement to the largest box with the content's aspect ratio that fits the given
 * parent size while a realtime or archive flag is on. It returns the element to automatic sizing
 * when a preview flag turns on. Mode flags, parent and content dimensions and an event id arrive
 * as bindable dependency properties, and OnPropertyChanged turns each change into a SetSize or
 * ResetSize call. The aspect ratio is cached in a field and recalculated lazily by the first
 * SetSize after ResetSize clears it.
 */
using System;
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior
{
    public class ResizingExpandEventViewBehaviour : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty ParentWidthProperty = DependencyProperty.Register(
            nameof(ParentWidth), typeof(double), typeof(ResizingExpandEventViewBehaviour), new PropertyMetadata(0d));
        public static readonly DependencyProperty ParentHeightProperty = DependencyProperty.Register(
            nameof(ParentHeight), typeof(double), typeof(ResizingExpandEventViewBehaviour), new PropertyMetadata(0d));
        public static readonly DependencyProperty ContentWidthProperty = DependencyProperty.Register(
            nameof(ContentWidth), typeof(double), typeof(ResizingExpandEventViewBehaviour), new PropertyMetadata(0d));
        public static readonly DependencyProperty ContentHeightProperty = DependencyProperty.Register(
            nameof(ContentHeight), typeof(double), typeof(ResizingExpandEventViewBehaviour), new PropertyMetadata(0d));
        public static readonly DependencyProperty IsPreviewEventProperty = DependencyProperty.Register(
            nameof(IsPreviewEvent), typeof(bool), typeof(ResizingExpandEventViewBehaviour), new PropertyMetadata(false));
        public static readonly DependencyProperty IsRealtimeProperty = DependencyProperty.Register(
            nameof(IsRealtime), typeof(bool), typeof(ResizingExpandEventViewBehaviour), new PropertyMetadata(false));
        public static readonly DependencyProperty IsArchiveProperty = DependencyProperty.Register(
            nameof(IsArchive), typeof(bool), typeof(ResizingExpandEventViewBehaviour), new PropertyMetadata(false));
        public static readonly DependencyProperty EventIDProperty = DependencyProperty.Register(
            nameof(EventID), typeof(string), typeof(ResizingExpandEventViewBehaviour), new PropertyMetadata(default(string)));
        /// <summary>
        /// Cached content width-to-height ratio. The value 1 means not yet calculated, so SetSize
        /// recomputes it, and ResetSize puts it back to 1.
        /// </summary>
        private double _ratio = 1;

        public bool IsArchive
        {
            get { return (bool)GetValue(IsArchiveProperty); }
            set { SetValue(IsArchiveProperty, value); }
        }

        public bool IsRealtime
        {
            get { return (bool)GetValue(IsRealtimeProperty); }
            set { SetValue(IsRealtimeProperty, value); }
        }

        public bool IsPreviewEvent
        {
            get { return (bool)GetValue(IsPreviewEventProperty); }
            set { SetValue(IsPreviewEventProperty, value); }
        }

        public double ParentHeight
        {
            get { return (double)GetValue(ParentHeightProperty); }
            set { SetValue(ParentHeightProperty, value); }
        }

        public double ParentWidth
        {
            get { return (double)GetValue(ParentWidthProperty); }
            set { SetValue(ParentWidthProperty, value); }
        }

        public double ContentHeight
        {
            get { return (double)GetValue(ContentHeightProperty); }
            set { SetValue(ContentHeightProperty, value); }
        }

        public double ContentWidth
        {
            get { return (double)GetValue(ContentWidthProperty); }
            set { SetValue(ContentWidthProperty, value); }
        }

        public string EventID
        {
            get { return (string)GetValue(EventIDProperty); }
            set { SetValue(EventIDProperty, value); }
        }

        /// <summary>
        /// Each check combines the property that just changed with the current flag values.
        /// Entering realtime or archive applies the fitted size, and entering preview from either
        /// mode restores automatic size. If several checks match one change, each one's action runs
        /// in turn.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (FromPreviewToRealtime(e))
                SetSize();
            if (FromPreviewToArchive(e))
                SetSize();
            if (FromRealtimeToArchive(e))
                SetSize();
            if (FromRealtimeToPreview(e))
                ResetSize();
            if (FromArchiveToPreview(e))
                ResetSize();
            if (FromArchiveToRealtime(e))
                SetSize();
            // Parent size changes refit the element only while realtime or archive is on. In
            // preview the element keeps automatic size.
            if ((e.Property == ParentHeightProperty || e.Property == ParentWidthProperty)
                && (IsRealtime || IsArchive))
                SetSize();
            // A new event may have different content dimensions, so the size is cleared and the
            // cached ratio dropped, then recalculated while in realtime or archive mode.
            if (e.Property == EventIDProperty)
            {
                ResetSize();
                if (IsRealtime || IsArchive)
                    SetSize();
            }
        }

        /// <summary>
        /// Width divided by height of the content, falling back to 16:9 when either content
        /// dimension is zero. For example, 1000 by 500 gives 2 and 1280 by 720 gives about 1.78.
        /// </summary>
        private void CalculateRatio()
        {
            _ratio = ContentHeight != 0 && ContentWidth != 0
                ? ContentWidth / ContentHeight
                : 16d / 9;
        }

        /// <summary>
        /// Takes the smaller of the parent width and the width the parent height allows at the
        /// ratio, then subtracts horizontal margins, and handles height the same way. Example:
        /// ratio 2, parent 800 by 300, margins 10 on every side: width is min(800, 600) - 20 = 580
        /// and height is min(300, 400) - 20 = 280. Math.Max keeps both at 0 or above. The behavior
        /// must be attached, because AssociatedObject is dereferenced.
        /// </summary>
        private void SetSize()
        {
            if (_ratio == 1)
                CalculateRatio();
            AssociatedObject.Width = Math.Max(Math.Min(
                ParentWidth
                , ParentHeight * _ratio) - AssociatedObject.Margin.Left - AssociatedObject.Margin.Right, 0);
            AssociatedObject.Height = Math.Max(Math.Min(
                ParentHeight
                , ParentWidth / _ratio) - AssociatedObject.Margin.Top - AssociatedObject.Margin.Bottom, 0);
        }

        /// <summary>
        /// NaN width and height return the element to automatic layout sizing. Resetting the ratio
        /// makes the next SetSize recompute it from the current content dimensions.
        /// </summary>
        private void ResetSize()
        {
            AssociatedObject.Height = Double.NaN;
            AssociatedObject.Width = Double.NaN;
            _ratio = 1;
        }


        /// <summary>
        /// These checks read the old mode's flag as it stands when the new flag changes. A
        /// transition is caught only if the new mode's flag turns true while the old mode's flag is
        /// still true. If the old flag is cleared first, no resize happens.
        /// </summary>
        private bool FromPreviewToRealtime(DependencyPropertyChangedEventArgs e)
        {
            return IsPreviewEvent && ChangedOnTrue(IsRealtimeProperty, e);
        }

        private bool FromPreviewToArchive(DependencyPropertyChangedEventArgs e)
        {
            return IsPreviewEvent && ChangedOnTrue(IsArchiveProperty, e);
        }

        private bool FromRealtimeToArchive(DependencyPropertyChangedEventArgs e)
        {
            return IsRealtime && ChangedOnTrue(IsArchiveProperty, e);
        }

        private bool FromRealtimeToPreview(DependencyPropertyChangedEventArgs e)
        {
            return IsRealtime && ChangedOnTrue(IsPreviewEventProperty, e);
        }

        private bool FromArchiveToPreview(DependencyPropertyChangedEventArgs e)
        {
            return IsArchive && ChangedOnTrue(IsPreviewEventProperty, e);
        }

        private bool FromArchiveToRealtime(DependencyPropertyChangedEventArgs e)
        {
            return IsArchive && ChangedOnTrue(IsRealtimeProperty, e);
        }

        /// <summary>
        /// True only when the given boolean property just changed from false to true.
        /// </summary>
        private static bool ChangedOnTrue(DependencyProperty property, DependencyPropertyChangedEventArgs e)
        {
            return e.Property == property && (bool)e.NewValue && !(bool)e.OldValue;
        }
    }
}
