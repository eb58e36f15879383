/*
 * Gives a user control two bindable inputs, a command and a collection of available groups; the
 * constructor only loads the markup.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigGUI.ViewModel;

namespace ConfigGUI.View;

public partial class PersonGroupsSelector : UserControl
{
    /// <summary>
    /// No default value is given, so UpdateGroupCommand stays null until a binding or caller sets
    /// it.
    /// </summary>
    public static readonly DependencyProperty UpdateGroupCommandProperty = DependencyProperty.Register(
        "UpdateGroupCommand", typeof(ICommand),
        typeof(PersonGroupsSelector));

    /// <summary>
    /// When unset, AvailableGroups reads as an empty array rather than null.
    /// </summary>
    public static readonly DependencyProperty AvailableGroupsProperty = DependencyProperty.Register(
        "AvailableGroups", typeof(IEnumerable),
        typeof(PersonGroupsSelector), new PropertyMetadata(Array.Empty<PersonGroupListVM>()));

    public ICommand UpdateGroupCommand
    {
        get => (ICommand)GetValue(UpdateGroupCommandProperty);
        set => SetValue(UpdateGroupCommandProperty, value);
    }

    public IEnumerable AvailableGroups
    {
        get => (IEnumerable)GetValue(AvailableGroupsProperty);
        set => SetValue(AvailableGroupsProperty, value);
    }


    public PersonGroupsSelector() => InitializeComponent();
}
