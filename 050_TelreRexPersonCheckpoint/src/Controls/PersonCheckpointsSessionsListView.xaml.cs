/*
 * Code-behind for a list control that exposes four bindable dependency properties: the events to
 * show, the selected event, a command that opens a checkpoint session, and the context-menu text.
 * Each CLR property only forwards to GetValue or SetValue on its own dependency property, so
 * bindings and code always see the same stored value. All four properties default to null until
 * something binds or assigns them.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Catel.MVVM;
using TelreRex.Client.ViewModels;

namespace TelreRex.PersonCheckpoint.Controls;

public partial class PersonCheckpointsSessionsListView : UserControl
{
    public static readonly DependencyProperty EventsProperty = DependencyProperty.Register(
        nameof(Events),
        typeof(IEnumerable),
        typeof(PersonCheckpointsSessionsListView),
        new PropertyMetadata(null));
    
    /// <summary>
    /// Registered under the name SelectedEvent rather than SelectedItem, so XAML bindings and
    /// change notifications must use SelectedEvent; the field name is only how code refers to it.
    /// </summary>
    public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
        nameof(SelectedEvent),
        typeof(object),
        typeof(PersonCheckpointsSessionsListView),
        new PropertyMetadata(null));
    
    /// <summary>
    /// Typed as Command&lt;PersonCheckpointSessionViewModel&gt;, so a bound command must accept a
    /// session view model as its parameter.
    /// </summary>
    public static readonly DependencyProperty OpenCheckpointEventCommandProperty = DependencyProperty.Register(
        nameof(OpenCheckpointEventCommand),
        typeof(Command<PersonCheckpointSessionViewModel>),
        typeof(PersonCheckpointsSessionsListView),
        new PropertyMetadata(null));
    
    public static readonly DependencyProperty ProcessContextMenuTextProperty = DependencyProperty.Register(
        nameof(ProcessContextMenuText),
        typeof(string),
        typeof(PersonCheckpointsSessionsListView),
        new PropertyMetadata(null));
    
    public PersonCheckpointsSessionsListView()
    {
        InitializeComponent();
    }

    public IEnumerable Events
    {
        get => (IEnumerable) GetValue(EventsProperty);
        set => SetValue(EventsProperty, value);
    }
    
    public string ProcessContextMenuText
    {
        get => (string) GetValue(ProcessContextMenuTextProperty);
        set => SetValue(ProcessContextMenuTextProperty, value);
    }

    public object SelectedEvent
    {
        get => GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    public Command<PersonCheckpointSessionViewModel> OpenCheckpointEventCommand
    {
        get => (Command<PersonCheckpointSessionViewModel>) GetValue(OpenCheckpointEventCommandProperty);
        set => SetValue(OpenCheckpointEventCommandProperty, value);
    }
}
