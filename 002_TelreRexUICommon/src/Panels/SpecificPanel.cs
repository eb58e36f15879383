/*
 * Lays out children in one row of three columns, with child 1 in the centre. Measure gives the
 * centre its desired width and splits the rest equally between the sides. The left side is raised
 * to its MinWidth at the cost of the right side, then of the centre. Measure stores the widths in
 * _widthList and re-measures each child at its column width. Arrange reads the same list, so it
 * depends on a prior measure. IgnoreContentChanging lets measure reuse the last widths while the
 * available width stays the same.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.UICommon.Panels
{
    public class SpecificPanel : Panel
    {
        /// <summary>
        /// Column widths indexed by child position; measure creates this list on first use with
        /// ChildMin zeros.
        /// </summary>
        private List<double> _widthList;
        private const int ChildMin = 3;

        /// <summary>
        /// _maxHeight is the tallest child from the last full pass, and _maxWidth is the last
        /// available width. _isOldEmptyContent records whether the centre was empty in that pass.
        /// </summary>
        private double _maxHeight;
        private double _maxWidth;
        private bool _isOldEmptyContent;

        /// <summary>
        /// Per-child minimum column width; only children 0 and 1 are read.
        /// </summary>
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.RegisterAttached("MinWidth",
            typeof(double), typeof(SpecificPanel), new PropertyMetadata(0.0));

        public static void SetMinWidth(DependencyObject element, double value)
        {
            element.SetValue(MinWidthProperty, value);
        }

        public static double GetMinWidth(DependencyObject element)
        {
            return (double)element.GetValue(MinWidthProperty);
        }

        public static readonly DependencyProperty IsVerticalCenterProperty =
            DependencyProperty.RegisterAttached("IsVerticalCenter", typeof(bool), typeof(SpecificPanel), new PropertyMetadata(false));

        public static void SetIsVerticalCenter(DependencyObject element, bool value)
        {
            element.SetValue(IsVerticalCenterProperty, value);
        }

        public static bool GetIsVerticalCenter(DependencyObject element)
        {
            return (bool)element.GetValue(IsVerticalCenterProperty);
        }

        /// <summary>
        /// A centre desired width below this value counts as empty content.
        /// </summary>
        public static readonly DependencyProperty EmptyWidthProperty = DependencyProperty.RegisterAttached(
            "EmptyWidth", typeof(double), typeof(SpecificPanel), new PropertyMetadata(0.0));

        public double EmptyWidth
        {
            private get => (double)GetValue(EmptyWidthProperty);
            set => SetValue(EmptyWidthProperty, value);
        }

        public static readonly DependencyProperty IgnoreContentChangingProperty = DependencyProperty.RegisterAttached(
            nameof(IgnoreContentChanging), typeof(bool), typeof(SpecificPanel), new PropertyMetadata(false));

        public bool IgnoreContentChanging
        {
            private get => (bool)GetValue(IgnoreContentChangingProperty);
            set => SetValue(IgnoreContentChangingProperty, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            _widthList ??= Enumerable.Repeat(0.0, ChildMin).ToList();
            
            // The centre child is measured first to decide emptiness, so the panel expects at
            // least two children.
            InternalChildren[1].Measure(new Size(availableSize.Width, availableSize.Height));
            var centerIsEmpty = InternalChildren[1].DesiredSize.Width < EmptyWidth;
            // A size change only counts once a previous width above zero has been recorded.
            var isSizeChanging = Math.Abs(_maxWidth - availableSize.Width) > double.Epsilon && _maxWidth > double.Epsilon;
            var hasSizes = _widthList.Any(v => v > 0);
            // This shortcut keeps the earlier widths and height and only re-measures children at
            // them. It needs stored widths, an unchanged width, and a centre that is non-empty now
            // and was non-empty before.
            if (IgnoreContentChanging && !isSizeChanging && hasSizes && !centerIsEmpty && !_isOldEmptyContent)
            {
                _isOldEmptyContent = false;
                _maxWidth = availableSize.Width;
                UpdateSizes(_widthList);
                return new Size(_maxWidth, _maxHeight);
            }

            _isOldEmptyContent = centerIsEmpty;
            _maxHeight = 0;
            _maxWidth = availableSize.Width;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(new Size(availableSize.Width, availableSize.Height));

                _maxHeight = Math.Max(child.DesiredSize.Height, _maxHeight);
            }

            // With fewer than three children, no widths are computed and _widthList keeps its
            // previous values.
            if (InternalChildren.Count < ChildMin)
            {
                return new Size(_maxWidth, _maxHeight);
            }

            _widthList[1] = InternalChildren[1].DesiredSize.Width;
            // Example: an available width of 300 and a centre of 100 give sides of 100. A left
            // MinWidth of 150 makes the columns 150/100/50. A left MinWidth of 250 drives the
            // right side to -50, so the centre shrinks to 50 and the right side becomes 0.
            _widthList[0] = _widthList[2] = (_maxWidth - _widthList[1]) / 2.0;
            if (_widthList[0] < GetMinWidth(InternalChildren[0]))
            {
                _widthList[2] -= GetMinWidth(InternalChildren[0]) - _widthList[0];
                _widthList[0] = GetMinWidth(InternalChildren[0]);
                if (_widthList[2] < 0)
                {
                    _widthList[1] += _widthList[2];
                    _widthList[2] = 0;
                }
            }

            var margin = 0.0;
            if (InternalChildren[1] is FrameworkElement childElement)
            {
                margin += childElement.Margin.Left + childElement.Margin.Right;
            }

            // The centre takes the whole row, with both sides at zero, only if its column fell
            // below its MinWidth plus horizontal margin and is also narrower than its desired
            // width.
            if (_widthList[1] < GetMinWidth(InternalChildren[1]) + margin)
            {
                if (InternalChildren[1].DesiredSize.Width > _widthList[1])
                {
                    _widthList[0] = 0;
                    _widthList[1] = _maxWidth;
                    _widthList[2] = 0;
                }
            }

            //强制进位,避免使用double的取整丢失分辨率,对视觉效果产生影响
            _widthList[1]++;

            UpdateSizes(_widthList);

            return new Size(_maxWidth, _maxHeight);
        }

        private void UpdateSizes(IReadOnlyList<double> widths)
        {
            foreach (UIElement child in InternalChildren)
            {
                // IndexOf maps each child to its column; the height is capped at the tallest child
                // from the full pass.
                child.Measure(new Size(widths[InternalChildren.IndexOf(child)], _maxHeight));
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double offset = 0;
            foreach (UIElement child in InternalChildren)
            {
                var childHeight = child.DesiredSize.Height;
                // Example: a row height of 40 and a child height of 20 give a top offset of 10;
                // other children sit at the top.
                var childOffset = GetIsVerticalCenter(child) ? (_maxHeight - childHeight) / 2 : 0;
                var childWidth = _widthList[InternalChildren.IndexOf(child)];
                // Each child starts where the previous column ended, so the x position is the sum
                // of the earlier widths.
                child.Arrange(new Rect(new Point(offset, childOffset), new Size(childWidth, childHeight)));
                offset += childWidth;
            }

            return finalSize;
        }
    }
}
