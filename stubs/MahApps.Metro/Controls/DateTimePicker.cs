// Stand-in for MahApps.Metro (not served here): DateTimePicker as a plain text box for the date
// and time, with a drop-down calendar that picks the day.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Calendar = System.Windows.Controls.Calendar;

namespace MahApps.Metro.Controls;

[TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
[TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
public class DateTimePicker : Control
{
    public static readonly RoutedEvent SelectedDateTimeChangedEvent = EventManager.RegisterRoutedEvent(
        nameof(SelectedDateTimeChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<DateTime?>), typeof(DateTimePicker));

    public static readonly DependencyProperty SelectedDateTimeProperty = DependencyProperty.Register(
        nameof(SelectedDateTime), typeof(DateTime?), typeof(DateTimePicker),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedDateTimeChanged));

    public static readonly DependencyProperty DisplayDateProperty = DependencyProperty.Register(
        nameof(DisplayDate), typeof(DateTime), typeof(DateTimePicker),
        new PropertyMetadata(DateTime.Today, (d, e) => ((DateTimePicker)d)._calendar.DisplayDate = (DateTime)e.NewValue));

    public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
        nameof(IsDropDownOpen), typeof(bool), typeof(DateTimePicker),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    /// The text box of the template; null until the template is applied.
    /// </summary>
    protected TextBox textBox;

    // Made here rather than in the template, so that BlackoutDates exists before the template does.
    private readonly Calendar _calendar = new();
    private Popup _popup;
    private bool _synchronizingCalendar;

    static DateTimePicker()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimePicker), new FrameworkPropertyMetadata(typeof(DateTimePicker)));
    }

    public DateTimePicker()
    {
        _calendar.SelectedDatesChanged += CalendarOnSelectedDatesChanged;
    }

    public event RoutedPropertyChangedEventHandler<DateTime?> SelectedDateTimeChanged
    {
        add => AddHandler(SelectedDateTimeChangedEvent, value);
        remove => RemoveHandler(SelectedDateTimeChangedEvent, value);
    }

    public DateTime? SelectedDateTime
    {
        get => (DateTime?)GetValue(SelectedDateTimeProperty);
        set => SetValue(SelectedDateTimeProperty, value);
    }

    /// <summary>
    /// The month that the drop-down calendar shows.
    /// </summary>
    public DateTime DisplayDate
    {
        get => (DateTime)GetValue(DisplayDateProperty);
        set => SetValue(DisplayDateProperty, value);
    }

    public bool IsDropDownOpen
    {
        get => (bool)GetValue(IsDropDownOpenProperty);
        set => SetValue(IsDropDownOpenProperty, value);
    }

    /// <summary>
    /// Days that cannot be picked in the calendar.
    /// </summary>
    public CalendarBlackoutDatesCollection BlackoutDates => _calendar.BlackoutDates;

    /// <summary>
    /// The culture that the text is written and read in.
    /// </summary>
    public CultureInfo SpecificCultureInfo => CultureInfo.CurrentCulture;

    public override void OnApplyTemplate()
    {
        if (textBox != null)
        {
            textBox.LostFocus -= TextBoxOnLostFocus;
            textBox.KeyDown -= TextBoxOnKeyDown;
        }

        if (_popup != null)
            _popup.Child = null;

        base.OnApplyTemplate();

        textBox = GetTemplateChild("PART_TextBox") as TextBox;
        if (textBox != null)
        {
            textBox.LostFocus += TextBoxOnLostFocus;
            textBox.KeyDown += TextBoxOnKeyDown;
        }

        _popup = GetTemplateChild("PART_Popup") as Popup;
        if (_popup != null)
            _popup.Child = _calendar;

        WriteValueToTextBox();
    }

    /// <summary>
    /// The text that the text box shows for the selected date and time.
    /// </summary>
    protected virtual string GetValueForTextBox() => SelectedDateTime?.ToString(SpecificCultureInfo);

    protected void WriteValueToTextBox()
    {
        if (textBox != null)
            textBox.Text = GetValueForTextBox();
    }

    /// <summary>
    /// Reads the text box into SelectedDateTime: empty text clears it, text that is no date is
    /// replaced by the current value.
    /// </summary>
    protected virtual void SetSelectedDateTime()
    {
        if (textBox is null)
            return;

        if (string.IsNullOrWhiteSpace(textBox.Text))
        {
            SetCurrentValue(SelectedDateTimeProperty, null);
        }
        else if (DateTime.TryParse(textBox.Text, SpecificCultureInfo, DateTimeStyles.None, out var value))
        {
            SetCurrentValue(SelectedDateTimeProperty, value);
            SetCurrentValue(DisplayDateProperty, value);
        }

        WriteValueToTextBox();
    }

    private void TextBoxOnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
            SetSelectedDateTime();
    }

    private void TextBoxOnLostFocus(object sender, RoutedEventArgs e) => SetSelectedDateTime();

    /// <summary>
    /// A day picked in the calendar keeps the time of day already selected.
    /// </summary>
    private void CalendarOnSelectedDatesChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_synchronizingCalendar || _calendar.SelectedDate is not { } day)
            return;

        var time = SelectedDateTime?.TimeOfDay ?? TimeSpan.Zero;
        SetCurrentValue(SelectedDateTimeProperty, day.Date + time);
    }

    private static void OnSelectedDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var picker = (DateTimePicker)d;
        var value = (DateTime?)e.NewValue;

        picker._synchronizingCalendar = true;
        try
        {
            // A blacked-out day cannot be the calendar's selection.
            picker._calendar.SelectedDate = value is { } v && !picker.BlackoutDates.Contains(v.Date) ? v.Date : null;
            if (value is { } shown)
                picker._calendar.DisplayDate = shown;
        }
        finally
        {
            picker._synchronizingCalendar = false;
        }

        picker.WriteValueToTextBox();
        picker.RaiseEvent(new RoutedPropertyChangedEventArgs<DateTime?>((DateTime?)e.OldValue, value, SelectedDateTimeChangedEvent));
    }
}
