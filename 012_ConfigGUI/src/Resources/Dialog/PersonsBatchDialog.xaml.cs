using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ConfigGUI.ViewModel;
using MaterialDesignThemes.Wpf;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Resources.Dialog;

/// <summary>
/// Sends each chosen person to the server in turn (deleting or restoring it), marks the ones it
/// accepted and closes with true when any of them changed (the caller then refreshes its list).
/// </summary>
public partial class PersonsBatchDialog : UserControl, IDialogWindow
{
    private readonly ObservableCollection<PersonDataVM> _persons;
    private readonly bool _deleted;
    private readonly Func<PersonData, Task<(bool Success, string Message)>> _send;

    protected PersonsBatchDialog(string title, ObservableCollection<PersonDataVM> selectedPersons,
        ObservableCollection<PersonDataVM> persons, bool deleted, Func<PersonData, Task<(bool Success, string Message)>> send)
    {
        Title = title;
        SelectedPersons = selectedPersons;
        _persons = persons;
        _deleted = deleted;
        _send = send;
        InitializeComponent();
        DataContext = this;
        Loaded += OnLoaded;
    }

    public string Title { get; }

    public ObservableCollection<PersonDataVM> SelectedPersons { get; }

    public ObservableCollection<string> Messages { get; } = new();

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        Loaded -= OnLoaded;
        var changed = false;
        foreach (var person in SelectedPersons)
        {
            if (person.IsDeleted == _deleted || !_persons.Contains(person))
                continue;
            var (success, message) = await _send(person.GetPersonData());
            if (success)
            {
                person.IsDeleted = _deleted;
                changed = true;
            }
            Messages.Add($"{person.SurName} {person.Name}: {message}");
        }
        DialogHost.CloseDialogCommand.Execute(changed, this);
    }
}
