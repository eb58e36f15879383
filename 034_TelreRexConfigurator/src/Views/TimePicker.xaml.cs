/*
 * Edits a TimeSpan through separate hour, minute and second dependency properties, kept in step
 * with the public Value in both directions. OnPropertyChanged routes each change: a new Value is
 * split into its parts by SetUp, and a changed part is recombined into Value. A counter stays
 * raised while each sync runs, so the property changes that the sync itself causes return early
 * and the two sides don't keep updating each other.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Configurator.Views;

/// <summary>
/// Interaction logic for TimePicker.xaml
/// </summary>
public partial class TimePicker
{
    /// <summary>
    /// Binds two-way by default, so a binding on Value writes the edited time back to its source.
    /// </summary>
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
        nameof(Value), typeof(TimeSpan), typeof(TimePicker), new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    /// Registered publicly but reached only through private accessors; a change to any of the three
    /// parts rebuilds Value.
    /// </summary>
    public static readonly DependencyProperty HoursProperty = DependencyProperty.Register(
        nameof(Hours), typeof(int), typeof(TimePicker), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty MinutesProperty = DependencyProperty.Register(
        nameof(Minutes), typeof(int), typeof(TimePicker), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty SecondsProperty = DependencyProperty.Register(
        nameof(Seconds), typeof(int), typeof(TimePicker), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
    
    public static readonly DependencyProperty IsSecondsEnabledProperty = DependencyProperty.Register(
        nameof(IsSecondsEnabled), typeof(bool), typeof(TimePicker), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    /// Above zero while a sync is running; OnPropertyChanged then skips all handling, including the
    /// base call.
    /// </summary>
    private int _ignorePropertyChangedCounter;

    public TimeSpan Value
    {
        get => (TimeSpan)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    private int Hours
    {
        get => (int)GetValue(HoursProperty);
        set => SetValue(HoursProperty, value);
    }

    private int Minutes
    {
        get => (int)GetValue(MinutesProperty);
        set => SetValue(MinutesProperty, value);
    }

    private int Seconds
    {
        get => (int)GetValue(SecondsProperty);
        set => SetValue(SecondsProperty, value);
    }
    
    public bool IsSecondsEnabled
    {
        get => (bool)GetValue(IsSecondsEnabledProperty);
        set => SetValue(IsSecondsEnabledProperty, value);
    }
    
    public TimePicker()
    {
        InitializeComponent();
    }
    
    private IDisposable CreateIgnorePropertyChangedMonitor()
    {
        // Increments on creation and decrements on dispose, so nested syncs stack.
        return new Catel.DisposableToken(this, tokenObject =>
        {
            Interlocked.Increment(ref _ignorePropertyChangedCounter);
        }, tokenObject =>
        {
            Interlocked.Decrement(ref _ignorePropertyChangedCounter);
        }, null);
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs args)
    {
        if (_ignorePropertyChangedCounter > 0)
        {
            return;
        }

        if (args.Property == ValueProperty)
        {
            using (CreateIgnorePropertyChangedMonitor())
            {
                SetUp(Value);
            }
        }
        else if (args.Property == HoursProperty || args.Property == MinutesProperty || args.Property == SecondsProperty)
        {
            using (CreateIgnorePropertyChangedMonitor())
            {
                // TimeSpan normalises parts that overflow: 1 hour and 75 minutes gives 2:15:00,
                // and SetUp then writes 2 and 15 back into the parts.
                var newValue = new TimeSpan(Hours, Minutes, Seconds);
                    
                Value = newValue;
                SetUp(newValue);
            }
        }

        base.OnPropertyChanged(args);
    }

    /// <summary>
    /// Writes only the parts that differ, so an unchanged part raises no change notification.
    /// </summary>
    private void SetUp(TimeSpan value)
    {
        if (Hours != value.Hours)
        {
            Hours = value.Hours;
        }

        if (Minutes != value.Minutes)
        {
            Minutes = value.Minutes;
        }

        if (Seconds != value.Seconds)
        {
            Seconds = value.Seconds;
        }
    }
}
