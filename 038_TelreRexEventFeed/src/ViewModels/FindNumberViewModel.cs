/*
 * Parameter classes carry search text, column settings, tracked channels and, for number searches,
 * move directions into search view models. FindNumberViewModel is the generic base for
 * number-event searches. It adds an export command gated by the export security tag, a direction
 * filter defaulting to the "any" direction, and per-event editing. Editing shows an editor view
 * model until its Completion finishes, then raises EventModified when a result comes back.
 * Concrete subclasses provide the editor and the report export.
 */
using System.Collections.ObjectModel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.Controls;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.Common.ViewModels;
using IViewModelFactory = Catel.MVVM.IViewModelFactory;
using TaskWatcher = TelreRex.UICommon.TaskWatcher;

namespace TelreRex.EventFeed.ViewModels;

public abstract class FindTextParameter
{
    public string Text { get; set; }
    public ObservableCollection<ColumnSetting> Columns { get; set; }
    public ReadOnlyObservableCollection<TrackedAnalyticsChannel> Channels { get; set; }
}

public abstract class FindNumberParameter : FindTextParameter
{
    /// <summary>
    /// Available directions feed the search filter; certain directions are the ones offered to the
    /// event editor.
    /// </summary>
    public IReadOnlyList<MoveDirection> AvailableMoveDirections { get; set; }
    public IReadOnlyList<MoveDirection> CertainMoveDirections { get; set; }
}

public class FindCarNumberParameter : FindNumberParameter
{
    public string Country { get; set; }
    public bool IsRulesEnabled { get; set; }
}

public class FindCodeParameter : FindTextParameter;

public class FindWagonNumberParameter : FindNumberParameter;

public abstract class FindNumberViewModel<TNumberEvent> : FindTextEventViewModel<TNumberEvent>
    where TNumberEvent : NumberEventViewModel
{
    /// <summary>
    /// Registered under the name NumberEventEditorViewModel so it matches the property that uses
    /// it.
    /// </summary>
    public static readonly PropertyData EditEventViewModelProperty = RegisterProperty(nameof(NumberEventEditorViewModel),
        typeof(NumberEventEditorViewModel<TNumberEvent>));

    public static readonly PropertyData SelectedDirectionProperty =
        RegisterProperty(nameof(SelectedDirection), typeof(MoveDirection));

    protected FindNumberViewModel(FindNumberParameter findNumberParameter, IViewModelFactory viewModelFactory,
        IAnalyticsEventsFactory analyticsEventsFactory)
        : base(findNumberParameter, viewModelFactory, analyticsEventsFactory)
    {
        // The command carries the export security tag; the property change lets bindings reread
        // IsEnabledExport right away.
        SaveEventsCommand = new Command(SaveReport, tag: SecurityCommandsTags.ExportReportCommandTag);
        RaisePropertyChanged(nameof(IsEnabledExport));

        // The tag's event holds a reference to this view model until CloseAsync unsubscribes it.
        SecurityCommandsTags.ExportReportCommandTag.CanExecuteChanged += ExportReportCommandTag_CanExecuteChanged;
        // Each edit runs without being awaited by the command; TaskWatcher.Watch is given the task
        // and a failure message.
        EditEventCommand = new Command<TNumberEvent>(x => TaskWatcher.Watch(EditEventAsync(x), "Edit event failed!"));

        AvailableMoveDirections = findNumberParameter.AvailableMoveDirections;
        // Selects the first AnyMoveDirection in the list, or null when the list has none.
        SelectedDirection = AvailableMoveDirections.OfType<AnyMoveDirection>().FirstOrDefault();
        CertainMoveDirections = findNumberParameter.CertainMoveDirections;
    }

    public bool IsEnabledExport => SaveEventsCommand.CanExecute();
    public Command SaveEventsCommand { get; }
    public NumberEventEditorViewModel<TNumberEvent> NumberEventEditorViewModel
    {
        get => GetValue<NumberEventEditorViewModel<TNumberEvent>>(EditEventViewModelProperty);
        private set => SetValue(EditEventViewModelProperty, value);
    }

    public Command<TNumberEvent> EditEventCommand { get; }
    public IReadOnlyList<MoveDirection> AvailableMoveDirections { get; }
    public IReadOnlyList<MoveDirection> CertainMoveDirections { get; }

    public MoveDirection SelectedDirection
    {
        get => GetValue<MoveDirection>(SelectedDirectionProperty);
        set => SetValue(SelectedDirectionProperty, value);
    }

    public override event EventHandler<TNumberEvent> EventModified;

    /// <summary>
    /// Channel entries whose Channel is null are skipped.
    /// </summary>
    protected IEnumerable<IServerChannel> CurrentlyActiveChannels => Channels
        .Select(x => x.Channel)
        .Where(x => x is not null);

    protected abstract NumberEventEditorViewModel<TNumberEvent> CreateEventEditorViewModel(EditNumberParameter<TNumberEvent> editEventParameter);

    private void ExportReportCommandTag_CanExecuteChanged(object sender, EventArgs e)
    {
        SaveEventsCommand.RaiseCanExecuteChanged();
        RaisePropertyChanged(nameof(IsEnabledExport));
    }

    /// <summary>
    /// Does nothing by default; subclasses override it to write the report.
    /// </summary>
    protected virtual void SaveReport()
    {
    }

    private async Task EditEventAsync(TNumberEvent @event)
    {
        // The editor is exposed through the property for the length of the edit and receives
        // CertainMoveDirections, not the wider available list.
        NumberEventEditorViewModel = CreateEventEditorViewModel(new EditNumberParameter<TNumberEvent> { TextEvent = @event, AvailableDirections = CertainMoveDirections });
        // With ConfigureAwait(false) the lines after this await may run on a thread other than the
        // caller's.
        var editResult = await NumberEventEditorViewModel.Completion.ConfigureAwait(false);
        NumberEventEditorViewModel = null;
        // A null completion result raises no EventModified.
        if (editResult is not null)
        {
            EventModified?.Invoke(this, @event);
        }
    }

    protected override Task CloseAsync()
    {
        // Unsubscribing from the tag's event pairs with the subscription made in the constructor.
        SecurityCommandsTags.ExportReportCommandTag.CanExecuteChanged -= ExportReportCommandTag_CanExecuteChanged;

        return base.CloseAsync();
    }
}
