/*
 * Draws sample amplitudes as a bar chart, one rectangle per sample, each growing up from the
 * bottom edge. Sample values are scaled as fractions of the control's height and compared with
 * SoundLevel on the same scale. Bars at or above that level get ActiveBrush, either whole or only
 * the part above the level line, depending on IsFillColumn. Changing any property redraws the
 * control. Adding or removing items in Samples redraws it through a CollectionChanged handler that
 * is attached when the control is loaded.
 */
namespace ConfigGUI.View
{
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Графическое отображение уровня звука
    /// </summary>
    public class SoundGraph : FrameworkElement
    {
        /// <summary>
        /// Максимальное кол-во отображаемых сэмплов (колонок)
        /// </summary>
        public int MaxCount
        {
            get => (int)GetValue(MaxCountProperty);
            set => SetValue(MaxCountProperty, value);
        }

        /// <summary>
        /// Массив значений амплитуд всех видимых сэмплов
        /// </summary>
        public ObservableCollection<float> Samples
        {
            get =>
                (ObservableCollection<float>)GetValue(SamplesProperty);
            set => SetValue(SamplesProperty, value);
        }

        /// <summary>
        /// Амплитуда порога звука
        /// </summary>
        public float SoundLevel
        {
            get => (float)GetValue(SoundLevelProperty);
            set => SetValue(SoundLevelProperty, value);
        }

        /// <summary>
        /// Признак окрашивания всей колонки или только ее части
        /// </summary>
        public bool IsFillColumn
        {
            get => (bool)GetValue(IsFillColumnProperty);
            set => SetValue(IsFillColumnProperty, value);
        }

        /// <summary>
        /// Кисть окрашиваемой колонки
        /// </summary>
        public Brush ActiveBrush
        {
            get => (Brush)GetValue(ActiveBrushProperty);
            set => SetValue(ActiveBrushProperty, value);
        }

        /// <summary>
        /// Кисть не окрашиваемой части колонки 
        /// </summary>
        public Brush InactiveBrush
        {
            get => (Brush)GetValue(InactiveBrushProperty);
            set => SetValue(InactiveBrushProperty, value);
        }

        /// <summary>
        /// MaxCount sets the column width: the full ActualWidth is split into MaxCount columns. It
        /// also affects measure, so changing it triggers a layout pass as well as a redraw.
        /// </summary>
        public static readonly DependencyProperty MaxCountProperty =
            DependencyProperty.Register(
                nameof(MaxCount),
                typeof(int),
                typeof(SoundGraph),
                new FrameworkPropertyMetadata(
                    600,
                    FrameworkPropertyMetadataOptions
                        .AffectsRender
                        | FrameworkPropertyMetadataOptions
                        .AffectsMeasure));

        /// <summary>
        /// AffectsRender only covers assigning a different collection. Changes to the items inside
        /// the collection are handled by the CollectionChanged subscription.
        /// </summary>
        public static readonly DependencyProperty SamplesProperty =
            DependencyProperty.Register(
                nameof(Samples),
                typeof(ObservableCollection<float>),
                typeof(SoundGraph),
                new FrameworkPropertyMetadata(
                    default(ObservableCollection<float>),
                    FrameworkPropertyMetadataOptions
                        .AffectsRender));

        /// <summary>
        /// SoundLevel is compared directly with raw sample values, so it uses the same fractional
        /// scale. The default of 0.5 is the line at half the control's height.
        /// </summary>
        public static readonly DependencyProperty SoundLevelProperty =
            DependencyProperty.Register(
                nameof(SoundLevel),
                typeof(float),
                typeof(SoundGraph),
                new FrameworkPropertyMetadata(
                    0.5f,
                    FrameworkPropertyMetadataOptions
                        .AffectsRender));

        public static readonly DependencyProperty IsFillColumnProperty =
            DependencyProperty.Register(
                nameof(IsFillColumn),
                typeof(bool),
                typeof(SoundGraph),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions
                        .AffectsRender));

        public static readonly DependencyProperty ActiveBrushProperty =
            DependencyProperty.Register(
                nameof(ActiveBrush),
                typeof(Brush),
                typeof(SoundGraph),
                new FrameworkPropertyMetadata(
                    default(Brush),
                    FrameworkPropertyMetadataOptions
                        .AffectsRender));

        public static readonly DependencyProperty InactiveBrushProperty =
            DependencyProperty.Register(
                nameof(InactiveBrush),
                typeof(Brush),
                typeof(SoundGraph),
                new FrameworkPropertyMetadata(
                    default(Brush),
                    FrameworkPropertyMetadataOptions
                        .AffectsRender));

        public SoundGraph()
        {
            // The subscription waits for Loaded, so it is made on the collection bound at that
            // moment.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (Samples != null)
            {
                // Only the collection present at load time is subscribed.
                Samples.CollectionChanged += SamplesOnCollectionChanged;
            }
        }

        private void SamplesOnCollectionChanged(
            object sender,
            NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Any change to the collection, of any kind, invalidates the whole visual, and
            // OnRender then redraws every column.
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (Samples == null)
            {
                return;
            }

            // For example, with ActualWidth 600 and the default MaxCount of 600, each column is 1
            // unit wide.
            double columnWidth = ActualWidth / MaxCount;
            // index walks the samples from first to last while curIndex counts down from Count-1
            // to 0. curIndex is the column's offset from the right edge.
            for (int curIndex = Samples.Count - 1, index = 0;
                 index < Samples.Count;
                 index++, curIndex--)
            {
                float amplitudeF = Samples[index];
                double amplitude = ToRelativeWpfHeight(amplitudeF);
                // The last sample is placed at the right edge, and each earlier sample one column
                // further left. With width 600, column width 1 and three samples, x is 598, 599
                // and 600.
                double x = ActualWidth - columnWidth * curIndex;
                // WPF y grows downward, so a bar of this height ends at the bottom edge. With
                // ActualHeight 100 and a sample of 0.8, the top is y = 20.
                double y = ActualHeight - amplitude;
                var point = new Point(x, y);
                var brush = InactiveBrush;
                var size = new Size(columnWidth, amplitude);
                var rectangle = new Rect(point, size);

                // In whole-column mode, brush is the only thing that changes. The rectangle stays
                // the full bar, and it is drawn once below.
                if (IsFillColumn)
                {
                    if (SoundLevel <= amplitudeF)
                    {
                        brush = ActiveBrush;
                    }
                }
                else
                {
                    // The active part runs from the bar's top down to the level line. With height
                    // 100, level 0.5 and sample 0.8, it starts at y = 20 and is 30 tall.
                    if (SoundLevel <= amplitudeF)
                    {
                        //draw Active part
                        double curSoundLevel = ToRelativeWpfHeight(amplitudeF 
                                                                   - SoundLevel);
                        // Moving y to the level line makes the inactive part begin where the
                        // active part ends.
                        y = ActualHeight - ToRelativeWpfHeight(SoundLevel);
                        var curSize = new Size(columnWidth, curSoundLevel);

                        var curRectangle = new Rect(point, curSize);

                        drawingContext.DrawRectangle(
                            ActiveBrush,
                            default,
                            curRectangle);
                    }

                    // draw InActive part
                    size = new Size(columnWidth, ActualHeight - y);
                    // If the sample is below the level, y is still the bar's top, so the inactive
                    // rectangle is the whole bar. Otherwise it runs from the level line to the
                    // bottom, which is 50 tall in the example above.
                    point = new Point(x, y);

                    rectangle = new Rect(point, size);
                }

                // The default pen draws no outline, so only the fill brush is visible.
                drawingContext.DrawRectangle(
                    brush,
                    default,
                    rectangle);
            }
        }

        private double ToRelativeWpfHeight(double value)
        {
            // This converts a fraction to device-independent units. For example, 0.25 at an
            // ActualHeight of 80 gives 20.
            return ActualHeight * value;
        }
    }
}
