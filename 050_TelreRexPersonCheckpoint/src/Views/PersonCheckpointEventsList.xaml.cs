/*
 * Plain WPF user control that lists checkpoint events. All of its state comes in through
 * dependency properties bound by the host: the event collection, the selected item, image size,
 * the animation and extra-picture flags, list mode, and a command for double-clicks on an event.
 * It holds no data of its own and has no change callbacks. Values only flow through bindings to
 * and from its markup.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using TelreRex.Client.ViewModels;

using Catel.MVVM;

namespace TelreRex.PersonCheckpoint.Views;

public partial class PersonCheckpointEventsList : UserControl
{
    /// <summary>
    /// Typed as a non-generic IEnumerable, so any collection can be bound. When nothing is bound it
    /// is null.
    /// </summary>
    public IEnumerable Events
    {
        get => (IEnumerable)GetValue(EventsProperty);
        set => SetValue(EventsProperty, value);
    }
    
    /// <summary>
    /// Typed as object with a null default, so the host decides what a selected entry is. A two-way
    /// binding is needed for the selection to reach the host.
    /// </summary>
    public object SelectedItem
    {
        get => GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }
    
    /// <summary>
    /// Declared as int, so only an integer value is accepted.
    /// </summary>
    public int EventImageSize
    {
        get => (int)GetValue(EventImageSizeProperty);
        set => SetValue(EventImageSizeProperty, value);
    }
    
    public bool ExtraPictureRequired
    {
        get => (bool)GetValue(ExtraPictureRequiredProperty);
        set => SetValue(ExtraPictureRequiredProperty, value);
    }
    
    public bool IsAnimating
    {
        get => (bool)GetValue(IsAnimatingProperty);
        set => SetValue(IsAnimatingProperty, value);
    }
    
    /// <summary>
    /// The command takes a PersonCheckpointEventViewModel parameter. If nothing is bound it stays
    /// null.
    /// </summary>
    public Command<PersonCheckpointEventViewModel> EventDoubleClickCommand
    {
        get => (Command<PersonCheckpointEventViewModel>)GetValue(EventDoubleClickCommandProperty);
        set => SetValue(EventDoubleClickCommandProperty, value);
    }
    
    public bool IsListMode
    {
        get => (bool)GetValue(IsListModeProperty);
        set => SetValue(IsListModeProperty, value);
    }

    public static readonly DependencyProperty EventsProperty =
        DependencyProperty.Register(nameof(Events), typeof(IEnumerable), typeof(PersonCheckpointEventsList), new PropertyMetadata(null));  
    
    public static readonly DependencyProperty SelectedItemProperty =
        DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(PersonCheckpointEventsList), new PropertyMetadata(null));  
    
    /// <summary>
    /// The validate callback accepts every value, so any integer, including zero or a negative one,
    /// is stored. The default is 200.
    /// </summary>
    public static readonly DependencyProperty EventImageSizeProperty =
        DependencyProperty.Register(nameof(EventImageSize), typeof(int), typeof(PersonCheckpointEventsList), new PropertyMetadata(200), (value) => true);
    
    public static readonly DependencyProperty ExtraPictureRequiredProperty =
        DependencyProperty.Register(nameof(ExtraPictureRequired), typeof(bool), typeof(PersonCheckpointEventsList), new PropertyMetadata(false));
    
    public static readonly DependencyProperty IsAnimatingProperty =
        DependencyProperty.Register(nameof(IsAnimating), typeof(bool), typeof(PersonCheckpointEventsList), new PropertyMetadata(false));
    
    public static readonly DependencyProperty EventDoubleClickCommandProperty =
        DependencyProperty.Register(nameof(EventDoubleClickCommand), typeof(Command<PersonCheckpointEventViewModel>), typeof(PersonCheckpointEventsList), new PropertyMetadata(null));
    
    /// <summary>
    /// Unlike the other views, list mode here defaults to false, so a host has to bind it on to get
    /// the list layout.
    /// </summary>
    public static readonly DependencyProperty IsListModeProperty =
        DependencyProperty.Register(nameof(IsListMode), typeof(bool), typeof(PersonCheckpointEventsList), new PropertyMetadata(false));

    public PersonCheckpointEventsList()
    {
        InitializeComponent();
    }
}
