using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ConfigGUI.ViewModel;
using ConfigGUI.ViewModel.Base;
using MaterialDesignThemes.Wpf;

namespace ConfigGUI.Resources.Dialog;

/// <summary>
/// Восстановление персон: sends each chosen person to the server, marks the ones it accepted and closes with
/// true when any of them changed (the caller then refreshes its list).
/// </summary>
public partial class RestorePersonsDialog : UserControl, IDialogWindow
{
    private readonly IPersonUploader _uploader;
    private readonly ObservableCollection<PersonDataVM> _persons;

    public RestorePersonsDialog(IPersonUploader uploader, ObservableCollection<PersonDataVM> selectedPersons, ObservableCollection<PersonDataVM> persons)
    {
        _uploader = uploader;
        SelectedPersons = selectedPersons;
        _persons = persons;
        InitializeComponent();
        DataContext = this;
        Loaded += OnLoaded;
    }

    public ObservableCollection<PersonDataVM> SelectedPersons { get; }

    public ObservableCollection<string> Messages { get; } = new();

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        Loaded -= OnLoaded;
        var changed = false;
        foreach (var person in SelectedPersons)
        {
            if (person.IsDeleted == false || !_persons.Contains(person))
                continue;
            var status = await _uploader.RestoreAsync(person.GetPersonData(), CancellationToken.None);
            if (status is SuccessRestoreStatus)
            {
                person.IsDeleted = false;
                changed = true;
            }
            Messages.Add($"{person.SurName} {person.Name}: {status.Message}");
        }
        DialogHost.CloseDialogCommand.Execute(changed, this);
    }
}
