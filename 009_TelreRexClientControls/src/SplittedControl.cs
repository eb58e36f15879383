/*
 * Defines a pair of one-way value converters and a lookless two-pane control. The converter base
 * class holds two settable output objects, True and False, and IsNullToVisibility returns one of
 * them depending on whether its input is null. SplittedControl gets its appearance from a default
 * style keyed to its own type. It exposes dependency properties for each pane's content, template,
 * template selector and sizes, plus orientation and splitter settings. Whenever either content
 * property changes, element content moves in or out of the control's logical tree, and the
 * LogicalChildren override reports the same elements back to WPF.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// Subclasses map an input onto one of two configurable outputs, True and False, which can be
    /// any object, such as Visibility values set in XAML.
    /// </summary>
    public abstract class BooleanToVisibilityConverter : IValueConverter
    {
        public abstract object? Convert(object? value, Type targetType, object parameter, System.Globalization.CultureInfo culture);

        public abstract object? ConvertBack(object? value, Type targetType, object parameter, System.Globalization.CultureInfo culture);

        /// <summary>
        /// Stays null unless set, in which case a conversion choosing it yields null.
        /// </summary>
        public object? True { get; set; }

        public object? False { get; set; }
    }

    public class IsNullToVisibility : BooleanToVisibilityConverter
    {
        public override object? Convert(object? value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Here True means the input is null: null returns True, while any non-null value,
            // including an empty string or 0, returns False.
            return value != null ? False : True;
        }

        public override object? ConvertBack(object? value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: a TwoWay or OneWayToSource binding using this converter throws when it
            // writes back.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Has no drawing or layout code of its own; every property here is a value for the control's
    /// style and template to consume. The only logic keeps pane content in the logical tree.
    /// </summary>
    public class SplittedControl : Control
    {
        /// <summary>
        /// Visible by default; this class only stores the value.
        /// </summary>
        public static readonly DependencyProperty SplitterVisibilityProperty =
            DependencyProperty.Register(nameof(SplitterVisibility), typeof(Visibility), typeof(SplittedControl), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// No code in this class reads this flag; it is exposed for the template.
        /// </summary>
        public static readonly DependencyProperty InvertVerticalPanelsProperty =
            DependencyProperty.Register(nameof(InvertVerticalPanels), typeof(bool), typeof(SplittedControl), new PropertyMetadata(false));

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(nameof(Orientation), typeof(Orientation), typeof(SplittedControl), new PropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// Defaults to Auto. BindsTwoWayByDefault means a binding to LeftLength writes changes made
        /// inside the control back to its source without Mode=TwoWay. RightLength lacks this option
        /// and binds one-way by default.
        /// </summary>
        public static readonly DependencyProperty LeftLengthProperty =
            DependencyProperty.Register(nameof(LeftLength), typeof(GridLength), typeof(SplittedControl),
                new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Auto), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Left and right content share OnContentChanged, so either pane keeps its element content
        /// in the control's logical tree.
        /// </summary>
        public static readonly DependencyProperty LeftContentProperty =
            DependencyProperty.Register(nameof(LeftContent), typeof(object), typeof(SplittedControl), new PropertyMetadata(null, OnContentChanged));

        public static readonly DependencyProperty LeftContentTemplateProperty =
            DependencyProperty.Register(nameof(LeftContentTemplate), typeof(DataTemplate), typeof(SplittedControl), new PropertyMetadata(null));

        public static readonly DependencyProperty LeftContentTemplateSelectorProperty =
            DependencyProperty.Register(nameof(LeftContentTemplateSelector), typeof(DataTemplateSelector), typeof(SplittedControl), new PropertyMetadata(null));

        /// <summary>
        /// Both minimum lengths default to 10 device-independent units.
        /// </summary>
        public static readonly DependencyProperty LeftMinLengthProperty =
            DependencyProperty.Register(nameof(LeftMinLength), typeof(double), typeof(SplittedControl), new PropertyMetadata(10d));

        /// <summary>
        /// Defaults to 0; nothing in this class interprets that value.
        /// </summary>
        public static readonly DependencyProperty LeftMaxLengthProperty =
            DependencyProperty.Register(nameof(LeftMaxLength), typeof(double), typeof(SplittedControl), new PropertyMetadata(0d));

        public static readonly DependencyProperty RightLengthProperty =
            DependencyProperty.Register(nameof(RightLength), typeof(GridLength), typeof(SplittedControl), new PropertyMetadata(new GridLength(1, GridUnitType.Auto)));

        public static readonly DependencyProperty RightContentProperty =
            DependencyProperty.Register(nameof(RightContent), typeof(object), typeof(SplittedControl), new PropertyMetadata(null, OnContentChanged));

        public static readonly DependencyProperty RightContentTemplateProperty =
            DependencyProperty.Register(nameof(RightContentTemplate), typeof(DataTemplate), typeof(SplittedControl), new PropertyMetadata(null));

        public static readonly DependencyProperty RightContentTemplateSelectorProperty =
            DependencyProperty.Register(nameof(RightContentTemplateSelector), typeof(DataTemplateSelector), typeof(SplittedControl), new PropertyMetadata(null));

        public static readonly DependencyProperty RightMinLengthProperty =
            DependencyProperty.Register(nameof(RightMinLength), typeof(double), typeof(SplittedControl), new PropertyMetadata(10d));

        public static readonly DependencyProperty SplitterStyleProperty =
            DependencyProperty.Register(nameof(SplitterStyle), typeof(Style), typeof(SplittedControl), new PropertyMetadata(null));

        public Visibility SplitterVisibility
        {
            get { return (Visibility)GetValue(SplitterVisibilityProperty); }
            set { SetValue(SplitterVisibilityProperty, value); }
        }

        public bool InvertVerticalPanels
        {
            get { return (bool)GetValue(InvertVerticalPanelsProperty); }
            set { SetValue(InvertVerticalPanelsProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public GridLength LeftLength
        {
            get { return (GridLength)GetValue(LeftLengthProperty); }
            set { SetValue(LeftLengthProperty, value); }
        }

        public object LeftContent
        {
            get { return GetValue(LeftContentProperty); }
            set { SetValue(LeftContentProperty, value); }
        }

        public DataTemplate LeftContentTemplate
        {
            get { return (DataTemplate)GetValue(LeftContentTemplateProperty); }
            set { SetValue(LeftContentTemplateProperty, value); }
        }

        public DataTemplateSelector LeftContentTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(LeftContentTemplateSelectorProperty); }
            set { SetValue(LeftContentTemplateSelectorProperty, value); }
        }

        public double LeftMinLength
        {
            get { return (double)GetValue(LeftMinLengthProperty); }
            set { SetValue(LeftMinLengthProperty, value); }
        }

        public double LeftMaxLength
        {
            get { return (double)GetValue(LeftMaxLengthProperty); }
            set { SetValue(LeftMaxLengthProperty, value); }
        }

        public GridLength RightLength
        {
            get { return (GridLength)GetValue(RightLengthProperty); }
            set { SetValue(RightLengthProperty, value); }
        }

        public object RightContent
        {
            get { return GetValue(RightContentProperty); }
            set { SetValue(RightContentProperty, value); }
        }

        public DataTemplate RightContentTemplate
        {
            get { return (DataTemplate)GetValue(RightContentTemplateProperty); }
            set { SetValue(RightContentTemplateProperty, value); }
        }

        public DataTemplateSelector RightContentTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(RightContentTemplateSelectorProperty); }
            set { SetValue(RightContentTemplateSelectorProperty, value); }
        }

        public double RightMinLength
        {
            get { return (double)GetValue(RightMinLengthProperty); }
            set { SetValue(RightMinLengthProperty, value); }
        }

        public Style SplitterStyle
        {
            get { return (Style)GetValue(SplitterStyleProperty); }
            set { SetValue(SplitterStyleProperty, value); }
        }

        /// <summary>
        /// Overriding the default style key makes WPF look up a style keyed to SplittedControl in
        /// the theme resources; without it the control would use Control's style and show nothing
        /// of its own.
        /// </summary>
        static SplittedControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplittedControl), new FrameworkPropertyMetadata(typeof(SplittedControl)));
        }

        /// <summary>
        /// Static because dependency-property callbacks are shared by all instances; the pattern
        /// match recovers the instance whose property changed.
        /// </summary>
        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SplittedControl control)
            {
                control.UpdateLogicalTree(e.OldValue, e.NewValue);
            }
        }

        /// <summary>
        /// The old value is always removed first, and the new value is added only if it is a
        /// FrameworkElement with no logical parent yet, since WPF allows one logical parent per
        /// element. Plain data such as a string or a view model is never added. For example,
        /// changing LeftContent from a Button to a string removes the Button and adds nothing.
        /// </summary>
        private void UpdateLogicalTree(object oldValue, object newValue)
        {
            // Remove old logical child
            RemoveLogicalChild(oldValue);

            // Add new logical child if it is a FrameworkElement
            if (newValue is FrameworkElement element && LogicalTreeHelper.GetParent(element) == null)
            {
                AddLogicalChild(element);
            }
        }

        /// <summary>
        /// Yields the current element content, left pane first, then right; non-element content is
        /// skipped, matching what UpdateLogicalTree adds.
        /// </summary>
        private IEnumerable GetLogicalChildren()
        {
            if (LeftContent != null && LeftContent is FrameworkElement)
            {
                yield return LeftContent;
            }

            if (RightContent != null && RightContent is FrameworkElement)
            {
                yield return RightContent;
            }
        }

        /// <summary>
        /// Exposing the panes through LogicalChildren lets LogicalTreeHelper and WPF's logical-tree
        /// walks, such as property inheritance and resource lookup, reach the content elements.
        /// </summary>
        protected override IEnumerator LogicalChildren => GetLogicalChildren().GetEnumerator();
    }
}
