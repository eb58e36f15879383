/*
 * An editable combo box that narrows its items as the user types. OnApplyTemplate hooks the
 * template's text box. Each text change then sets Items.Filter, using the Filter delegate on the
 * typed text and each item's text. The item text is read by reflection from the property named by
 * TextSearch.TextPath. Closing the drop-down removes the filter again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TelreRex.Client.Controls
{
    public class FilterComboBox : ComboBox
    {
        private TextBox _textBox;

        public FilterComboBox()
        {
            // Takes the ComboBox implicit style instead of looking for a style keyed to
            // FilterComboBox.
            SetResourceReference(StyleProperty, typeof(ComboBox));

            // The editable mode supplies the text box the filter reads. The built-in text search
            // is turned off so it does not autocomplete over typed text.
            IsEditable = true;
            IsTextSearchEnabled = false;

            DropDownOpened += FilterComboBox_DropDownOpened;
            DropDownClosed += FilterComboBox_DropDownClosed;
        }

        #region Filter Property

        /// <summary>
        /// DefaultFilter() runs once here, so every instance shares the same default delegate.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter",
            typeof(Func<string, string, bool>), typeof(FilterComboBox), new PropertyMetadata(DefaultFilter()));

        public Func<string, string, bool> Filter
        {
            get => (Func<string, string, bool>)GetValue(FilterProperty);
            set => SetValue(FilterProperty, value);
        }

        #endregion

        private void FilterComboBox_DropDownClosed(object sender, EventArgs e)
        {
            if (!HasItems)
                return;

            // After the list closes, every item becomes visible again for the next opening.
            Items.Filter = item => true;
        }

        private void FilterComboBox_DropDownOpened(object sender, EventArgs e)
        {
            // This moves the caret to the end of the text. It relies on OnApplyTemplate having
            // already set _textBox.
            _textBox.SelectionStart = _textBox.Text.Length;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var currentText = _textBox.Text;
            // Clearing the text also clears the selection.
            if (string.IsNullOrEmpty(currentText))
                SelectedItem = null;

            // When the text equals the selected item's own text, for example right after choosing
            // an item, filtering is skipped so the list is not narrowed to that item.
            if (SelectedItem is not null && currentText == GetText(SelectedItem))
                return;

            // The lambda captures currentText at this moment. A null Filter lets every item
            // through.
            Items.Filter = item => Filter == null || Filter(currentText, GetText(item));

            if (!IsDropDownOpen && currentText != string.Empty)
                IsDropDownOpen = true;

            // A single remaining match is selected automatically. For example, typing "cab" with
            // only "Cable" matching selects it.
            if (Items.Count == 1)
                SelectedItem = Items[0];
        }

        private string GetText(object item)
        {
            // TextPath must name a public string property of the item, because the value is cast
            // to string. If no such property exists, the text is null, and the default filter
            // treats null as a match.
            var path = (string)GetValue(TextSearch.TextPathProperty);
            return (string)item.GetType().GetProperty(path)?.GetValue(item, null);
        }

        public override void OnApplyTemplate()
        {
            // The template must contain a TextBox named PART_EditableTextBox, since its
            // TextChanged event is hooked at once.
            _textBox = (TextBox)Template.FindName("PART_EditableTextBox", this);
            _textBox.TextChanged += TextBox_TextChanged;

            base.OnApplyTemplate();
        }

        /// <summary>
        /// The match is a case-insensitive substring test, and an empty search or empty item text
        /// matches. For example, "ab" matches "CABLE".
        /// </summary>
        private static Func<string, string, bool> DefaultFilter()
        {
            return (searchText, itemText) =>
            {
                return string.IsNullOrEmpty(searchText) || string.IsNullOrEmpty(itemText)
                    ? true
                    : itemText.ToLower().Contains(searchText.ToLower());
            };
        }
    }
}
