/*
 * Two numeric inputs named Hours and Minutes edit a TimeSpan dependency property. Each change
 * handler rebuilds the value from the edited part plus the current other part, with seconds always
 * zero. It reverts any edit that would leave both parts at zero. A preview-input handler stops
 * typing once a text box already holds two characters.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ConfigGUI.View
{
    /// <summary>
    /// Логика взаимодействия для TimeSpanPicker.xaml
    /// </summary>
    public partial class TimeSpanPicker : UserControl
    {
        /// <summary>
        /// The default is one minute, and BindsTwoWayByDefault makes a binding with no Mode write
        /// edits back to its source.
        /// </summary>
        public static readonly DependencyProperty TimeSpanProperty = DependencyProperty.Register(nameof(TimeSpan),
            typeof(TimeSpan),
            typeof(TimeSpanPicker),
            new FrameworkPropertyMetadata(TimeSpan.FromMinutes(1), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public TimeSpan TimeSpan
        {
            get => (TimeSpan)GetValue(TimeSpanProperty);
            set => SetValue(TimeSpanProperty, value);
        }

        public TimeSpanPicker()
        {
            InitializeComponent();
        }

        private void OnHoursChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            if (e.NewValue.HasValue)
            {

                // The cast drops any fraction, so 2.7 becomes 2.
                var hours = (int)e.NewValue.Value;
                // If Minutes or its value is null, the comparison is false and the edit is
                // accepted. Example: minutes at 0 and hours changed from 1 to 0 puts Hours back to
                // 1, or to 1 when there is no old value, and leaves TimeSpan as it was.
                if (hours == 0 && Minutes?.Value == 0)
                {
                    Hours.Value = e.OldValue ?? 1;
                    return;
                }

                // Inside this class TimeSpan.Minutes reads the property's current value, not the
                // type.
                TimeSpan = new TimeSpan(hours, TimeSpan.Minutes, 0);
            }
        }

        private void OnMinutesChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            if (e.NewValue.HasValue)
            {
                var minutes = (int)e.NewValue.Value;
                if (minutes == 0 && Hours?.Value == 0)
                {
                    Minutes.Value = e.OldValue ?? 1;
                    return;
                }

                TimeSpan = new TimeSpan(TimeSpan.Hours, minutes, 0);
            }
        }

        private void OnPreview_LengthLimit(object sender, TextCompositionEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;
            if (textBox != null)
            {
                // Typing a third character is refused; for example, "12" rejects a following "3",
                // whatever text is selected.
                e.Handled = textBox.Text.Length >= 2;
            }
        }
    }
}
