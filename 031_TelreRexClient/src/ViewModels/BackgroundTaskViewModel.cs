/*
 * Shows background tasks from an injected provider and keeps a tooltip with the current task count
 * up to date. The constructor subscribes to change events on the provider's Counter, and
 * CloseAsync removes that subscription, so the two must stay paired. Two commands act on tasks.
 * One stops a single task, asking for confirmation first if the task is still running. The other
 * asks the provider to clear the ended tasks.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.Models;
using TelreRex.Client.SDK.Services.BackgroundTaskService;

namespace TelreRex.Client.ViewModels;

/// <inheritdoc />
public class BackgroundTaskViewModel : ViewModelBase
{
    /// <inheritdoc />
    public BackgroundTaskViewModel(IBackgroundTaskProvider bgTaskProvider, IDialogService dialogService)
    {
        DialogService = dialogService ?? throw new System.ArgumentNullException(nameof(dialogService));

        BackgroundTaskService = bgTaskProvider ?? throw new System.ArgumentNullException(nameof(bgTaskProvider));

        ClearAllTaskCommand = new Command(ClearAllTask);
        CloseTaskCommand = new Command<BackgroundTask>(CloseTask);

        // The counter holds this handler, so it keeps the view model reachable and updating the
        // tooltip until CloseAsync detaches it.
        BackgroundTaskService.Counter.PropertyChanged += CounterOnPropertyChanged;
    }

    public IBackgroundTaskProvider BackgroundTaskService { get; }

    private IDialogService DialogService { get; }

    public string TasksTooltip
    {
        get => GetValue<string>(TasksTooltipProperty);
        set => SetValue(TasksTooltipProperty, value);
    }

    public static readonly PropertyData TasksTooltipProperty = RegisterProperty<BackgroundTaskViewModel, string>(x => x.TasksTooltip);

    private void CounterOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
    {
        // The text is rebuilt on any Counter property change, not only on TaskCount; with a count
        // of 3 it ends in " : 3".
        TasksTooltip = $"{Language.BackgroundTaskText} : {BackgroundTaskService.Counter.TaskCount}";
    }

    protected override Task CloseAsync()
    {
        BackgroundTaskService.Counter.PropertyChanged -= CounterOnPropertyChanged;
        return base.CloseAsync();
    }

    private async void CloseTask(BackgroundTask backgroundTask)
    {
        // An ended task is stopped straight away; only a running task needs the user's
        // confirmation, and declining leaves it running.
        if (!backgroundTask.IsEnded)
        {
            if (!await DialogService.ShowConfirmDialogAsync(this, Language.ConfirmBgTaskCancelationTitleText, Language.ConfirmBgTaskCancelationDescriptionText))
            {
                return;
            }
        }

        await backgroundTask.StopAsync().ConfigureAwait(false);
    }

    private void ClearAllTask()
    {
        BackgroundTaskService.ClearAllEndedTask();
    }

    public Command ClearAllTaskCommand { get; }
    public Command<BackgroundTask> CloseTaskCommand { get;  }

}
