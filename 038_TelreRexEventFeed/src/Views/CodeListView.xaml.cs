/*
 * A list view over code events whose item filter adds an alarm-only rule to the base class's
 * filter. FilterAll accepts an item only when the base filter accepts it, the item is a
 * CodeEventViewModel, and, if OnlyAlarmCodes is set, the item has AlarmData. A change to
 * OnlyAlarmCodes or Count calls CallRefresh so the filter runs again.
 */
using System.Windows;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.NumbersBase;

namespace TelreRex.EventFeed.Views;

public partial class CodeListView
{
    public static readonly DependencyProperty OnlyAlarmCodesProperty =
        DependencyProperty.Register(
            nameof(OnlyAlarmCodes),
            typeof(bool),
            typeof(CodeListView),
            new PropertyMetadata(false));

    public bool OnlyAlarmCodes
    {
        get => (bool)GetValue(OnlyAlarmCodesProperty);
        set => SetValue(OnlyAlarmCodesProperty, value);
    }

    public static readonly DependencyProperty IsVerificationModeProperty =
        DependencyProperty.Register(
            nameof(IsVerificationMode),
            typeof(bool),
            typeof(CodeListView),
            new PropertyMetadata(false));

    public bool IsVerificationMode
    {
        get => (bool)GetValue(IsVerificationModeProperty);
        set => SetValue(IsVerificationModeProperty, value);
    }

    public CodeListView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Any object that is not a CodeEventViewModel is rejected here, even when the base filter
    /// accepts it.
    /// </summary>
    protected override bool FilterAll(object o)
    {
        var all = base.FilterAll(o);

        if (o is CodeEventViewModel codeEvent)
        {
            if (all)
            {
                if (FilterOnlyAlarm(codeEvent))
                    return true;
            }
        }

        return false;
    }

    bool FilterOnlyAlarm(object o)
    {
        if (o is not CodeEventViewModel codeEvent)
            return true;
        
        // With the flag off, every code event passes, including one whose AlarmData is null.
        if (!OnlyAlarmCodes) return true;

        return codeEvent.AlarmData != null;
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.Property == OnlyAlarmCodesProperty || e.Property == CountProperty)
        {
            CallRefresh();
        }
    }
}
