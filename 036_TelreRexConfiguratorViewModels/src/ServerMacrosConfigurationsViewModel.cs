/*
 * Lists a server's macros and lets the user add one, rename one through an edit dialog, or remove
 * one. InitializeAsync loads the list from the server into a private ObservableCollection shown
 * read-only to the view, and it reloads when the settings descriptor reports a restart. A lifetime
 * token source exists while loading is possible; the stop event cancels it together with any open
 * dialog, and commands do nothing while it is null. Each dialog waits on a token linked to both
 * the lifetime and a per-dialog session, so either one can close it. Failures are reported through
 * a snackbar queue.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK.Services;
using TelreRex.Configurator.Services;
using TelreRex.Settings.Automation;
using TelreRex.UICommon;

namespace TelreRex.Configurator.ViewModels;

public class ServerMacrosConfigurationsViewModel : ViewModelBase
{
    private ObservableCollection<MacroDescriptor> _macrosList;
    private readonly ServerMacrosConfigurationsDescriptor _settingsDescriptor;
    private readonly IDialogService _dialogService;
    private readonly IViewModelFactory _viewModelFactory;
    /// <summary>
    /// Null before the first load, after a stop and after closing; each command checks it before
    /// doing anything.
    /// </summary>
    private CancellationTokenSource _lifetime;
    /// <summary>
    /// Set only while a dialog is open, so a stop can cancel that dialog alone.
    /// </summary>
    private CancellationTokenSource _dialogSession;
    /// <summary>
    /// Host name passed to every ShowDialogAsync call, so all three dialogs appear in the same host
    /// in the view.
    /// </summary>
    public string DialogHostId => "MacrosListDialogHostId";
    public ReadOnlyObservableCollection<MacroDescriptor> MacrosList
    {
        get => GetValue<ReadOnlyObservableCollection<MacroDescriptor>>(MacrosListProperty);
        private set => SetValue(MacrosListProperty, value);
    }

    public static readonly PropertyData MacrosListProperty = RegisterProperty<ServerMacrosConfigurationsViewModel, ReadOnlyObservableCollection<MacroDescriptor>>(x => x.MacrosList);

    public SnackbarMessageQueue MessageQueue { get; }

    public Command AddMacroCommand { get; }

    public Command<MacroDescriptor> RemoveMacroCommand { get; }

    public Command<MacroDescriptor> EditMacroCommand { get; }

    public ServerMacrosConfigurationsViewModel(ServerMacrosConfigurationsDescriptor descriptor, IDialogService dialogService, IViewModelFactory viewModelFactory)
    {
        _settingsDescriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
        _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        MessageQueue = new SnackbarMessageQueue();

        AddMacroCommand = new Command(AddMacroCommandExecute);
        RemoveMacroCommand = new Command<MacroDescriptor>(RemoveMacroCommandExecute);
        EditMacroCommand = new Command<MacroDescriptor>(EditMacroCommandExecute);
        // These handlers live from construction until CloseAsync removes them.
        _settingsDescriptor.Restarted += DescriptorOnRestarted;
        _settingsDescriptor.Stopped += DescriptorOnStopped;
    }

    protected override async Task InitializeAsync()
    {
        // Every call, including a reload after a restart, starts a fresh lifetime token source,
        // which gives commands a non-null source again.
        _lifetime = new CancellationTokenSource();
        try
        {
            var remoteEvents = await _settingsDescriptor.Server.GetMacrosListAsync(_lifetime.Token);
            _macrosList = new ObservableCollection<MacroDescriptor>(remoteEvents);
            MacrosList = new ReadOnlyObservableCollection<MacroDescriptor>(_macrosList);
        }
        catch (Exception e)
        {
            // On failure the list keeps its previous contents, or stays unset on a first load.
            // AddMacroCommandExecute returns early while _macrosList is null.
            MessageQueue.Enqueue($"{SDK.Localization.GetSettingError}: {e.Message}");
            return;
        }
    }

    protected override Task CloseAsync()
    {
        _settingsDescriptor.Restarted -= DescriptorOnRestarted;
        _settingsDescriptor.Stopped -= DescriptorOnStopped;
        MessageQueue.Dispose();
        if (_lifetime is not null)
        {
            _lifetime.Cancel();
            _lifetime.Dispose();
            _lifetime = null;
        }

        return base.CloseAsync();
    }

    private void ExecuteRefresh()
    {
        // The restart handler cannot await, so the reload task is handed to TaskWatcher.Watch
        // together with a failure message.
        TaskWatcher.Watch(InitializeAsync(), "ServerMacrosConfigurationsViewModel.InitializeAsync() failed.");
    }

    private void DescriptorOnStopped(object sender, EventArgs e)
    {
        // Closes any open dialog before the lifetime is dropped, so its awaiting command resumes
        // and clears the session.
        _dialogSession?.Cancel();

        if (_lifetime is not null)
        {
            _lifetime.Cancel();
            _lifetime.Dispose();
            _lifetime = null;
        }
    }

    private void DescriptorOnRestarted(object sender, EventArgs e)
    {
        ExecuteRefresh();
    }

    private async void EditMacroCommandExecute(MacroDescriptor desc)
    {
        if (_lifetime is null)
            return;
        // Opens the dialog for an existing macro (false) by its id; the server reference lets the
        // dialog work with that macro.
        var dialogViewModel = _viewModelFactory.CreateViewModel<EditMacroDialogViewModel>(new EditMacroDialogViewModel.ConstructorArgs(desc.Id, false, _settingsDescriptor.Server));
        // Both token sources are disposed when the dialog ends; the field is then cleared so a
        // later stop does not cancel a disposed source.
        using (_dialogSession = new CancellationTokenSource())
        using (var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, _dialogSession.Token))
            await _dialogService.ShowDialogAsync(dialogViewModel, DialogHostId, combined.Token);
        _dialogSession = null;
        // The name is read after the dialog closes, whatever the outcome; the list changes only if
        // it differs from the shown one.
        var newMacroName = dialogViewModel.Name;
        if (desc.Name != newMacroName)
        {
            // The entry is swapped for a new descriptor at the same position, keeping its id. If
            // desc is no longer in the list, IndexOf returns -1 and nothing changes.
            var index = _macrosList.IndexOf(desc);
            if (index >= 0)
            {
                _macrosList.RemoveAt(index);
                _macrosList.Insert(index, new MacroDescriptor(newMacroName, desc.Id));
            }
        }
    }

    private async void RemoveMacroCommandExecute(MacroDescriptor desc)
    {
        if (_lifetime is null)
            return;
        var question = string.Format(SDK.Localization.RemoveMacroQuestion, desc.Name);
        var dialogViewModel = _viewModelFactory.CreateViewModel<YesNoDialogViewModel>(question);
        object result;
        using (_dialogSession = new CancellationTokenSource())
        using (var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, _dialogSession.Token))
            result = await _dialogService.ShowDialogAsync(dialogViewModel, DialogHostId, combined.Token);
        _dialogSession = null;
        // Only an explicit true continues; false or null from the yes/no dialog leaves the macro
        // untouched.
        if (result is bool b && b)
        {
            try
            {
                // The list is updated only after the server call returns; on an exception the row
                // stays and the error is queued.
                _settingsDescriptor.Server.RemoveMacro(desc.Id);
            }
            catch (Exception e)
            {
                MessageQueue.Enqueue($"{SDK.Localization.RemoveMacroError}: {e.Message}");
                return;
            }

            _macrosList.Remove(desc);
        }
    }

    private async void AddMacroCommandExecute()
    {
        if (_lifetime is null || _macrosList is null)
            return;
        // Picks the smallest non-negative id not yet used. For example, ids 0, 1 and 3 give 2, and
        // an empty list gives 0.
        var id = Enumerable.Range(0, int.MaxValue).First(i => _macrosList.All(desc => desc.Id != i));
        var dialogViewModel = _viewModelFactory.CreateViewModel<EditMacroDialogViewModel>(new EditMacroDialogViewModel.ConstructorArgs(id, true, _settingsDescriptor.Server));
        AutomationMacroSettings result;
        using (_dialogSession = new CancellationTokenSource())
        using (var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, _dialogSession.Token))
            result = (AutomationMacroSettings)await _dialogService.ShowDialogAsync(dialogViewModel, DialogHostId, combined.Token);
        _dialogSession = null;
        if (result is not null)
        {
            // The new row takes the name and id returned by the dialog, not the id proposed above.
            _macrosList!.Add(new MacroDescriptor(result.Name, result.Id));
        }
    }
}
