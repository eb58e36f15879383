/*
 * Draws an array of fractions as a bar chart, with a line joining the bar tops. Each value gets an
 * equal-width column across ActualWidth. A value v fills its column from height*(1-v) down to the
 * bottom, so 0 draws nothing and 1 fills the full height. OnRender returns early for a null or
 * empty array, then draws the columns and then the line, so the line sits on top. All five
 * dependency properties are registered with AffectsRender, so assigning any of them triggers a new
 * render.
 */
using System.Windows;
using System.Windows.Media;

namespace TelreRex.Client.Controls
{
    public class IntensityGraph : FrameworkElement
    {
        #region Values Property

        /// <summary>
        /// Each element is read as a fraction of the element's height. No clamping is done, so only
        /// values from 0 to 1 keep the shapes inside the element.
        /// </summary>
        public float[] Values
        {
            get { return (float[])this.GetValue(ValuesProperty); }
            set { this.SetValue(ValuesProperty, value); }
        }

        public static readonly DependencyProperty ValuesProperty =
            DependencyProperty.Register("Values", typeof(float[]), typeof(IntensityGraph),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region ColumnsBrush Property

        public Brush ColumnsBrush
        {
            get { return (Brush)this.GetValue(ColumnsBrushProperty); }
            set { this.SetValue(ColumnsBrushProperty, value); }
        }

        public static readonly DependencyProperty ColumnsBrushProperty =
            DependencyProperty.Register("ColumnsBrush", typeof(Brush), typeof(IntensityGraph),
                new FrameworkPropertyMetadata(Brushes.DodgerBlue, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region ColumnsPen Property

        public Pen ColumnsPen
        {
            get { return (Pen)this.GetValue(ColumnsPenProperty); }
            set { this.SetValue(ColumnsPenProperty, value); }
        }

        public static readonly DependencyProperty ColumnsPenProperty =
            DependencyProperty.Register("ColumnsPen", typeof(Pen), typeof(IntensityGraph),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region LinesBrush Property

        public Brush LinesBrush
        {
            get { return (Brush)this.GetValue(LinesBrushProperty); }
            set { this.SetValue(LinesBrushProperty, value); }
        }

        public static readonly DependencyProperty LinesBrushProperty =
            DependencyProperty.Register("LinesBrush", typeof(Brush), typeof(IntensityGraph),
                new FrameworkPropertyMetadata(Brushes.DodgerBlue, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region Thickness Property

        public double Thickness
        {
            get { return (double)this.GetValue(ThicknessProperty); }
            set { this.SetValue(ThicknessProperty, value); }
        }

        public static readonly DependencyProperty ThicknessProperty =
            DependencyProperty.Register("Thickness", typeof(double), typeof(IntensityGraph),
                new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            var values = this.Values;
            // This guard also ensures DrawColumns and DrawLines never divide ActualWidth by a zero
            // count.
            if (values == null || values.Length <= 0)
            {
                return;
            }

            this.DrawColumns(dc);
            this.DrawLines(dc);
        }

        private void DrawColumns(DrawingContext dc)
        {
            var values = this.Values;
            int columnsCount = values.Length;

            // For example, an ActualWidth of 200 with 4 values gives columns 50 wide, starting at
            // x = 0, 50, 100 and 150.
            double columnWidth = this.ActualWidth / columnsCount;

            int columnIndex = 0;
            foreach (var vi in values)
            {
                double maxValue = this.ActualHeight;
                // WPF's y axis grows downward, so the bar's top is measured from the top edge.
                // With a height of 100 and v = 0.25, the top is at 75 and the rectangle is 25
                // tall.
                double drawHeight = maxValue * (1 - vi);
                double left = columnWidth * columnIndex;

                var rect = new Rect(left, drawHeight, columnWidth, maxValue - drawHeight);
                // When ColumnsBrush is null, the column is skipped entirely, even if ColumnsPen is
                // set.
                if (this.ColumnsBrush != null)
                {
                    // ColumnsPen defaults to null, which draws the rectangle with no outline.
                    dc.DrawRectangle(this.ColumnsBrush, this.ColumnsPen, rect);
                }

                ++columnIndex;
            }
        }

        private void DrawLines(DrawingContext dc)
        {
            var values = this.Values;
            int count = values.Length;

            double width = this.ActualWidth;
            double height = this.ActualHeight;

            var columnWidth = this.ActualWidth / count;

            // All segments are collected into one group, so they are drawn with a single call and
            // a single pen.
            var group = new GeometryGroup();

            if (count > 0)
            {
                // The first segment rises from the bottom-left corner to the centre of the first
                // column's top.
                var edgeGlobalGeometry = new LineGeometry(new Point(0, height), new Point(columnWidth / 2, height * (1 - values[0])));
                group.Children.Add(edgeGlobalGeometry);
            }

            if (count > 1)
            {
                // This loop adds count-1 segments between the centres of neighbouring columns.
                // With width 200 and 4 values, the centres are at x = 25, 75, 125 and 175.
                for (int i = 0; i < count - 1; ++i)
                {
                    double p1Height = height * (1 - values[i]);
                    double p2Height = height * (1 - values[i + 1]);

                    double p1Position = columnWidth * i;
                    double p2Position = columnWidth * (i + 1);

                    var geometry = new LineGeometry(new Point(p1Position + (columnWidth / 2), p1Height), new Point(p2Position + (columnWidth / 2), p2Height));
                    group.Children.Add(geometry);
                }
            }

            if (count > 0)
            {
                // The last segment drops from the centre of the last column's top to the
                // bottom-right corner. This closes the outline at the baseline, mirroring the
                // first segment.
                var edgeGlobalGeometry = new LineGeometry(new Point(width - (columnWidth / 2), height * (1 - values[count - 1])), new Point(width, height));
                group.Children.Add(edgeGlobalGeometry);
            }

            // Line geometries enclose no area, so what shows is the stroke. That stroke is a new
            // pen of LinesBrush with a width of Thickness, created on every render.
            dc.DrawGeometry(this.LinesBrush, new Pen(this.LinesBrush, this.Thickness), group);
        }
    }
}
