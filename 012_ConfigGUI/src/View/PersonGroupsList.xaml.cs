/*
 * Exposes one bindable Groups collection on a user control whose constructor only loads its
 * markup.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using ConfigGUI.ViewModel;

namespace ConfigGUI.View;

public partial class PersonGroupsList : UserControl
{
    /// <summary>
    /// When unset, Groups reads as an empty array rather than null.
    /// </summary>
    public static readonly DependencyProperty GroupsProperty = DependencyProperty.Register(
        "Groups", typeof(IEnumerable),
        typeof(PersonGroupsList), new PropertyMetadata(Array.Empty<PersonGroupListVM>()));

    public IEnumerable Groups
    {
        get => (IEnumerable)GetValue(GroupsProperty);
        set => SetValue(GroupsProperty, value);
    }

    public PersonGroupsList() => InitializeComponent();
}
