/*
 * Manages the list of gesture rules for the active server. On model initialization it builds
 * request parameters with a 10-second timeout and starts three independent loads, which fill the
 * rules, channel groups and person groups collections. The add, edit and delete commands open
 * dialogs fed from those collections and call the server's gesture condition endpoints. They
 * change Rules only after the server answers with success. Every request gets its own
 * CancellationTokenSource built from _requestParams, so the commands depend on OnModelInitalized
 * having run first. Failures are caught inside each method and shown through ConnectError rather
 * than thrown.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ConfigGUI.Helpers.Wpf;
using ConfigGUI.Model.Data;
using ConfigGUI.Resources.Dialog;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;
using Config.GUI.Helpers.Wpf;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel;

internal class EditGesturesSettingsViewModel : HttpServiceViewModel<EditGesturesSettingsView, DataModel>
{
    public ObservableCollection<GestureCondition> Rules { get; }

    public ObservableCollection<ChannelsGroup> ChannelsGroups { get; }

    public ObservableCollection<PersonGroup> PersonGroups { get; }
    
    public ICommand AddRuleCommand { get; }

    public ICommand EditRuleCommand { get; }

    public ICommand DeleteRuleCommand { get; }
    
    /// <summary>
    /// Built in OnModelInitalized. It holds the server address and the timeout that every
    /// CancellationTokenSource in this class is created from.
    /// </summary>
    private RequestParameters _requestParams;
    
    public EditGesturesSettingsViewModel(AnalyticServiceHttp httpService)
        : base(httpService)
    {
        AddRuleCommand = new CommandHandler(AddRule);
        EditRuleCommand = new CommandWithOneParameterHandler<GestureCondition>(EditRule);
        DeleteRuleCommand = new CommandWithOneParameterHandler<GestureCondition>(DeleteRule);
        Rules = new ObservableCollection<GestureCondition>();
        ChannelsGroups = new ObservableCollection<ChannelsGroup>();
        PersonGroups = new ObservableCollection<PersonGroup>();
    }

    /// <summary>
    /// Writes the context message and the exception's message, joined by a colon, to ConnectError.
    /// Each call overwrites the previous error.
    /// </summary>
    private void ReportError(string msg, Exception ex)
    {
        ConnectError = msg + ": " + ex.Message;
    }

    /// <summary>
    /// Async void so it can serve as a command handler. Any exception, including one from the
    /// dialog, ends in the catch below.
    /// </summary>
    private async void AddRule()
    {
        try
        {
            // The dialog receives the names of all current rules together with the groups loaded
            // at startup.
            var dialog = new GesturesDialogView(Rules.Select(r => r.Name).ToArray(), ChannelsGroups, PersonGroups);
            var success = await MaterialDesignDialogHelper.ShowDialog<bool>(dialog);
            if(!success)
                return;

            // Builds the rule from the dialog's fields. The last argument to
            // GestureConditionRequest is false here, as it is in EditRule.
            var newGesturesCondition = GestureCondition.Create(
                dialog.ConditionName,
                dialog.Description,
                new GestureConditionRequest(
                    dialog.SelectedGesture,
                    dialog.SelectedPersonGroups,
                    dialog.SelectedChannelGroups,
                    dialog.ReactionTimeSpan(),
                    false));

            using (CancellationTokenSource cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                // The condition returned by the server replaces the local one, so the entry added
                // to Rules is the server's version of it.
                newGesturesCondition = await _httpService.GestureConditions.CreateAsync(newGesturesCondition, _requestParams, cancellation.Token);
            }
            
            // A null result adds nothing and reports no error.
            if(newGesturesCondition is not null)
                Rules.Add(newGesturesCondition);
        }
        catch (Exception ex)
        {
            ReportError("Ошибка добавления правила", ex);
        }
    }

    /// <summary>
    /// The rule passed in is used only for its Id and to exclude its own name. The full condition
    /// is read from the server first.
    /// </summary>
    private async void EditRule(AlarmConditionDescription rule)
    {
        try
        {
            // This token bounds only the read. The update below gets a fresh source, so the time
            // the user spends in the dialog does not count against the update's timeout.
            using (CancellationTokenSource cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                var condition = await _httpService.GestureConditions.ReadAsync(rule.Id, _requestParams, cancellation.Token);

                // Passes the names of all other rules and leaves out the one being edited.
                var dialog = new GesturesDialogView(condition, ChannelsGroups, PersonGroups, Rules.Where(r => r != rule).Select(r => r.Name).ToArray());
                var success = await MaterialDesignDialogHelper.ShowDialog<bool>(dialog);
                if (!success)
                    return;

                // Keeps the server Id so that UpdateAsync targets the same condition.
                condition = new GestureCondition(
                    condition.Id,
                    dialog.ConditionName,
                    dialog.Description,
                    new GestureConditionRequest(
                        dialog.SelectedGesture,
                        dialog.SelectedPersonGroups,
                        dialog.SelectedChannelGroups,
                        dialog.ReactionTimeSpan(),
                        false));


                using (CancellationTokenSource updateCancellation = new CancellationTokenSource(_requestParams.Timeout))
                {
                    success = await _httpService.GestureConditions.UpdateAsync(condition.Id, condition, _requestParams, updateCancellation.Token);

                    if (success)
                    {
                        // Replacing by index keeps the rule's position in the list, and the
                        // ObservableCollection raises a Replace notification. If the Id is no
                        // longer in Rules, the local list is left as it is.
                        var index = FindIndex(Rules, g => g.Id == condition.Id);
                        if (index >= 0)
                            Rules[index] = condition;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ReportError("Ошибка изменения правила", ex);
        }
    }

    /// <summary>
    /// Nothing is sent unless the user confirms in the yes/no dialog.
    /// </summary>
    private async void DeleteRule(GestureCondition rule)
    {
        try
        {
            if (!await ApproveDeletingAsync())
                return;

            using (CancellationTokenSource cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                var success = await _httpService.GestureConditions.DeleteAsync(
                    rule.Id,
                    _requestParams,
                    cancellation.Token);
                // The rule leaves Rules only when the server reports success. A false result
                // leaves the list unchanged and shows no message.
                if (success)
                    Rules.Remove(rule);
            }
        }
        catch (Exception ex)
        {
            ReportError("Ошибка удаления правила", ex);
        }
    }

    /// <summary>
    /// Linear scan that returns the index of the first item matching predicate, or -1 when none
    /// match. For example, Ids [4, 7, 7] searched for 7 give 1.
    /// </summary>
    private static int FindIndex<T>(System.Collections.Generic.IReadOnlyList<T> list, Func<T, bool> predicate)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            if (predicate(list[i]))
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Two-step load. It fetches all condition descriptions, then reads each condition in turn with
    /// its own timeout, so N rules cost N+1 sequential requests.
    /// </summary>
    private async void LoadRules()
    {
        try
        {
            System.Collections.Generic.IReadOnlyList<AlarmConditionDescription>? rules;
            using (CancellationTokenSource cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                rules = await _httpService.GestureConditions.ReadAllDescriptionsAsync(_requestParams, cancellation.Token);
            }

            // A null list from the server is treated as no rules.
            if (rules is null)
            {
                Rules.Clear();
                return;
            }

            foreach (var conditionDescription in rules)
            {
                using (CancellationTokenSource cancellation = new CancellationTokenSource(_requestParams.Timeout))
                {
                    var gestureCondition =
                        await _httpService.GestureConditions.ReadAsync(conditionDescription.Id, _requestParams, cancellation.Token);

                    // Conditions flagged as deleted on the server are skipped.
                    if(!gestureCondition.IsDeleted)
                        Rules.Add(gestureCondition);
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure, even partway through the loop, also clears the rules already added.
            Rules.Clear();
            ReportError(
                "Ошибка загрузки списка правил",
                ex);
        }
    }

    /// <summary>
    /// Same pattern as LoadRules, but with a single request. The result is appended to
    /// ChannelsGroups, which the add and edit dialogs receive.
    /// </summary>
    private async void LoadChannelGroups()
    {
        try
        {
            System.Collections.Generic.IReadOnlyList<ChannelsGroup>? groups;
            using (CancellationTokenSource cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                groups = await _httpService.ChannelsGroups.ReadAllDescriptionsAsync(_requestParams, cancellation.Token);
            }

            if (groups is null)
            {
                ChannelsGroups.Clear();
                return;
            }

            for (var i = 0; i < groups.Count; i++)
                ChannelsGroups.Add(   groups[i]);
        }
        catch (Exception ex)
        {
            ChannelsGroups.Clear();
            ReportError("Ошибка загрузки списка групп каналов", ex);
        }
    }

    private async void LoadPersonGroups()
    {
        try
        {
            System.Collections.Generic.IReadOnlyList<PersonGroup>? groups;
            using (CancellationTokenSource cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                // Person groups come from the face recognition endpoint.
                groups = await _httpService.FaceRecognition.GetAllGroupsAsync(_requestParams, cancellation.Token);
            }

            if (groups is null)
            {
                PersonGroups.Clear();
                return;
            }

            for (var i = 0; i < groups.Count; i++)
                PersonGroups.Add(groups[i]);
        }
        catch (Exception ex)
        {
            PersonGroups.Clear();
            ReportError("Ошибка загрузки списка групп персон", ex);
        }
    }
    
    /// <summary>
    /// Sets _requestParams before starting the loads, since all of them read it. The three loads
    /// are async void and are not awaited, so they run interleaved and this method returns before
    /// any data arrives.
    /// </summary>
    protected override void OnModelInitalized()
    {
        base.OnModelInitalized();
        AnalyticsServer activeServer = Model.Data.ActiveServer;
        ServerData serverSettings = activeServer.Data;
        // The server address is derived from the active server's stored data.
        var serverUri = GetServerUri(serverSettings);
        _requestParams = new RequestParameters
        {
            ServerAddress = serverUri,
            Timeout = TimeSpan.FromSeconds(10)
        };

        LoadRules();
        LoadChannelGroups();
        LoadPersonGroups();

    }

    /// <summary>
    /// Returns to the storage settings page and hands over the same model, view container and HTTP
    /// service.
    /// </summary>
    protected override void Back()
    {
        NavigationManager.NavigateTo<StorageSettingsView, StorageSettingsViewModel, DataModel>(
            Model,
            ViewContainer,
            _httpService,
            null);
    }

    /// <summary>
    /// Completes with the dialog's bool result, and DeleteRule goes ahead only when it is true.
    /// </summary>
    private static Task<bool> ApproveDeletingAsync()
    {
        return
            MaterialDesignDialogHelper.ShowDialog<bool>(
                new YesNoSimpleModalDialog
                {
                    Title = "ПОДТВЕРЖДЕНИЕ УДАЛЕНИЯ",
                    MainText = "Вы действительно хотите удалить элемент?"
                });
    }
}
