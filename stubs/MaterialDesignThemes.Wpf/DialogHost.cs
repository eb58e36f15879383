// Stand-in for MaterialDesignThemes (not served here): DialogHost shows one dialog at a time over
// its content; Show finds the host by its Identifier and ends when the dialog is closed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MaterialDesignThemes.Wpf;

public class DialogHost : ContentControl
{
    /// <summary>
    /// Closes the dialog of the host that the command is raised in; the parameter becomes the result.
    /// </summary>
    public static readonly RoutedCommand CloseDialogCommand = new(nameof(CloseDialogCommand), typeof(DialogHost));

    public static readonly DependencyProperty IdentifierProperty = DependencyProperty.Register(
        nameof(Identifier), typeof(object), typeof(DialogHost), new PropertyMetadata(null));

    public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
        nameof(IsOpen), typeof(bool), typeof(DialogHost),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

    public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(
        nameof(DialogContent), typeof(object), typeof(DialogHost), new PropertyMetadata(null));

    private static readonly List<DialogHost> LoadedInstances = new();

    private DialogSession _session;
    private TaskCompletionSource<object> _completion;

    static DialogHost()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogHost), new FrameworkPropertyMetadata(typeof(DialogHost)));
    }

    public DialogHost()
    {
        Loaded += (_, _) => LoadedInstances.Add(this);
        Unloaded += (_, _) => LoadedInstances.Remove(this);
        CommandBindings.Add(new CommandBinding(CloseDialogCommand,
            (_, e) => Close(e.Parameter),
            (_, e) => e.CanExecute = IsOpen));
    }

    /// <summary>
    /// The name by which Show and IsDialogOpen find this host.
    /// </summary>
    public object Identifier
    {
        get => GetValue(IdentifierProperty);
        set => SetValue(IdentifierProperty, value);
    }

    public bool IsOpen
    {
        get => (bool)GetValue(IsOpenProperty);
        set => SetValue(IsOpenProperty, value);
    }

    /// <summary>
    /// What the open dialog shows.
    /// </summary>
    public object DialogContent
    {
        get => GetValue(DialogContentProperty);
        set => SetValue(DialogContentProperty, value);
    }

    /// <summary>
    /// Shows <paramref name="content"/> in the loaded host named <paramref name="dialogIdentifier"/>;
    /// the task gives the parameter that the dialog is closed with.
    /// </summary>
    public static Task<object> Show(object content, object dialogIdentifier, DialogOpenedEventHandler openedEventHandler)
        => Find(dialogIdentifier).ShowCore(content, openedEventHandler);

    public static bool IsDialogOpen(object dialogIdentifier) => Find(dialogIdentifier).IsOpen;

    private static DialogHost Find(object dialogIdentifier)
    {
        var hosts = LoadedInstances.Where(h => Equals(h.Identifier, dialogIdentifier)).ToList();
        return hosts.Count switch
        {
            1 => hosts[0],
            0 => throw new InvalidOperationException($"No loaded DialogHost has the Identifier '{dialogIdentifier}'."),
            _ => throw new InvalidOperationException($"More than one loaded DialogHost has the Identifier '{dialogIdentifier}'."),
        };
    }

    private Task<object> ShowCore(object content, DialogOpenedEventHandler openedEventHandler)
    {
        if (IsOpen)
            throw new InvalidOperationException("The DialogHost already shows a dialog.");

        _completion = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
        _session = new DialogSession(this);
        DialogContent = content;
        SetCurrentValue(IsOpenProperty, true);
        openedEventHandler?.Invoke(this, new DialogOpenedEventArgs(_session));
        return _completion.Task;
    }

    internal void Close(object parameter)
    {
        if (_session == null)
            return;

        var completion = _completion;
        _session.IsEnded = true;
        _session = null;
        _completion = null;
        SetCurrentValue(IsOpenProperty, false);
        DialogContent = null;
        completion.TrySetResult(parameter);
    }

    private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Closing from outside (IsOpen bound to false) ends the dialog without a result.
        if (!(bool)e.NewValue)
            ((DialogHost)d).Close(null);
    }
}
