/*
 * Draws a horizontal disk-buffer usage bar. Total is the capacity, Current fills a rectangle from
 * the left, and Maximum places a second marker rectangle at its proportional position.
 * OnPropertyChanged calls Refresh whenever one of the three values or the control's width changes,
 * and resizes both rectangles when the height changes. Each rectangle turns from YellowGreen to
 * OrangeRed once its fraction of Total reaches WarningThreshold.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Interaction logic for DiskBufferControl.xaml
    /// </summary>
    public partial class DiskBufferControl : UserControl
    {
        /// <summary>
        /// Capacity that Current and Maximum are measured against; null makes both rectangles
        /// transparent. It has no change callback, so redraws come only through OnPropertyChanged
        /// below.
        /// </summary>
        public static readonly DependencyProperty TotalProperty =
            DependencyProperty.Register("Total", typeof(UInt32?), typeof(DiskBufferControl), 
            new UIPropertyMetadata());

        public static readonly DependencyProperty CurrentProperty =
            DependencyProperty.Register("Current", typeof(UInt32?), typeof(DiskBufferControl),
            new UIPropertyMetadata());

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(UInt32?), typeof(DiskBufferControl),
            new UIPropertyMetadata());

        public UInt32? Total
        {
            get => (UInt32?)GetValue(TotalProperty);
            set => SetValue(TotalProperty, value);
        }

        public UInt32? Current
        {
            get => (UInt32?)GetValue(CurrentProperty);
            set => SetValue(CurrentProperty, value);
        }

        public UInt32? Maximum
        {
            get => (UInt32?)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        /// <summary>
        /// Fraction of Total, 0.085 by default, below which a rectangle is painted YellowGreen; at
        /// or above it the rectangle is OrangeRed.
        /// </summary>
        public static readonly DependencyProperty WarningThresholdProperty =
            DependencyProperty.Register("WarningThreshold", typeof(double), typeof(DiskBufferControl),
            new PropertyMetadata(0.085));

        public double WarningThreshold
        {
            get => (double)GetValue(WarningThresholdProperty);
            set => SetValue(WarningThresholdProperty, value);
        }

        public DiskBufferControl()
        {
            InitializeComponent();
        }

#region Private requisites

        /// <summary>
        /// Recomputes colours, bar width and marker position from the current values and the
        /// canvas's ActualWidth; before layout that width is 0, so nothing visible is drawn until a
        /// later call.
        /// </summary>
        private void Refresh()
        {
            if (!Total.HasValue)
            {
                _currentRectangle.Fill = Brushes.Transparent;
                _maximumRectangle.Fill = Brushes.Transparent;

                return;
            }

            if (Current.HasValue)
            {
                // For example, Current 300 of Total 1000 gives 0.3; on a 200 px canvas the bar is
                // 60 px wide and OrangeRed, since 0.3 is not below 0.085.
                var percentage = (double)Current.Value / (double)Total.Value;

                // Clamping to 1 keeps the bar within the canvas when usage exceeds the capacity.
                if (percentage > 1)
                    percentage = 1;

                _currentRectangle.Fill = (percentage < WarningThreshold) ? Brushes.YellowGreen : Brushes.OrangeRed;
                _currentRectangle.Width = Math.Max(0, _canvas.ActualWidth * percentage);
            }
            else
            {
                _currentRectangle.Fill= Brushes.Transparent;
            }

            if (Maximum.HasValue)
            {
                var percentage = (double)Maximum.Value / (double)Total.Value;
                
                if (percentage > 1)
                    percentage = 1;

                _maximumRectangle.Fill = (percentage < WarningThreshold) ? Brushes.YellowGreen : Brushes.OrangeRed;

                // Left edge of the marker at its proportional position; Maximum 900 of 1000 on a
                // 200 px canvas gives 180.
                var position = Math.Max(0, _canvas.ActualWidth* percentage);

                // Pulls the marker back so its whole width stays on the canvas; with a 30 px
                // marker, 180 becomes 170.
                if (position + _maximumRectangle.ActualWidth > _canvas.ActualWidth)
                    position = _canvas.ActualWidth - _maximumRectangle.ActualWidth;

                Canvas.SetLeft(_maximumRectangle, position);
            }
            else
            {
                _maximumRectangle.Fill = Brushes.Transparent;
            }
        }

#endregion
    
    
#region Superclass requisites

protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
            // Canvas.ActualWidthProperty is the inherited FrameworkElement property, so this
            // matches a change in this control's own width, not the inner canvas's.
            if (e.Property == TotalProperty ||
                e.Property == CurrentProperty ||
                e.Property == MaximumProperty ||
                e.Property == Canvas.ActualWidthProperty)
            {
                Refresh();
            }
            else if (e.Property == Canvas.ActualHeightProperty)
            {
                // Heights follow the canvas without a full Refresh, because colours, widths and
                // positions do not depend on height.
                _currentRectangle.Height = _canvas.ActualHeight;
                _maximumRectangle.Height = _canvas.ActualHeight;
            }

            // Passes the change on so the base class keeps its normal dependency-property
            // handling.
            base.OnPropertyChanged(e);
        }

#endregion
    }
}
