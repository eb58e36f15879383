/*
 * Manages alarm codes, code groups and code alarm rules on a remote analytics service, and loads
 * channel groups for use in rule dialogs. When the model is initialized, OnModelInitalized builds
 * the shared request parameters (server address and timeout) and starts four loaders that fill the
 * observable collections. Each add, edit or delete command opens a Material Design dialog and
 * sends the result to the matching service endpoint under its own timeout. The local collection
 * changes only after the server returns an object or reports success. Every failure is caught and
 * shown through ConnectError instead of being thrown.
 */
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Helpers.Wpf;
using ConfigGUI.Model.Data;
using ConfigGUI.Resources.Dialog;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ConfigGUI.ViewModel;

/// <summary>
/// Inherits _httpService, Model, ViewContainer and ConnectError from HttpServiceViewModel, and
/// reads the active server from Model.
/// </summary>
public class EditCodesSettingsViewModel : HttpServiceViewModel<EditCodesSettingsView, DataModel>
{
    /// <summary>
    /// Holds every codes group known to the view, despite the singular name; the code-group dialogs
    /// and the rule dialogs both read it.
    /// </summary>
    public ObservableCollection<CodesGroup> CodesGroup { get; } = [];
    /// <summary>
    /// Starts as summaries from ReadAllDescriptionsAsync; an edited entry is replaced by the
    /// detailed object that was sent to the server.
    /// </summary>
    public ObservableCollection<AlarmCode> AlarmCodes { get; } = [];
    /// <summary>
    /// Entries are AlarmConditionDescription summaries; after an edit, the entry at the same index
    /// becomes the full CodeAlarmCondition.
    /// </summary>
    public ObservableCollection<AlarmConditionDescription> Rules { get; } = [];
    /// <summary>
    /// Only filled by LoadGroups and never changed here; it supplies the channel groups offered by
    /// the rule dialogs.
    /// </summary>
    public ObservableCollection<ChannelsGroup> ChannelsGroups { get; } = [];

    /// <summary>
    /// Static, so every instance shares the same two item-rule choices, which are passed to the
    /// rule dialog as its options.
    /// </summary>
    public static readonly ObservableCollection<ItemRule> CodeRules =
    [
        new("Код из любой выбранной группы", ObjectsToGroupRelationType.ObjectInAnySets),
        new("Код, не принадлежащий выбранным группам", ObjectsToGroupRelationType.ObjectNotInAnySets)
    ];

    public ICommand AddCodeCommand { get; }
    public ICommand EditCodeCommand { get; }
    public ICommand DeleteCodeCommand { get; }

    public ICommand AddGroupCommand { get; }
    public ICommand EditGroupCommand { get; }
    public ICommand DeleteGroupCommand { get; }

    public ICommand AddRuleCommand { get; }
    public ICommand EditRuleCommand { get; }
    public ICommand DeleteRuleCommand { get; }

    /// <summary>
    /// Add commands take no parameter; edit and delete commands take the selected item from the
    /// command parameter.
    /// </summary>
    public EditCodesSettingsViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        AddCodeCommand = new CommandHandler(AddAlarmCode);
        EditCodeCommand = new CommandWithOneParameterHandler<AlarmCode>(EditAlarmCode);
        DeleteCodeCommand = new CommandWithOneParameterHandler<AlarmCode>(DeleteAlarmCode);

        AddGroupCommand = new CommandHandler(AddCodesGroup);
        EditGroupCommand = new CommandWithOneParameterHandler<CodesGroup>(EditCodesGroup);
        DeleteGroupCommand = new CommandWithOneParameterHandler<CodesGroup>(DeleteCodesGroup);

        AddRuleCommand = new CommandHandler(AddRule);
        EditRuleCommand = new CommandWithOneParameterHandler<AlarmConditionDescription>(EditRule);
        DeleteRuleCommand = new CommandWithOneParameterHandler<AlarmConditionDescription>(DeleteRule);
    }


    /// <summary>
    /// Because the method is async void, an exception that escaped it could not be observed by the
    /// caller, so the whole body runs inside try/catch and ends in ReportError.
    /// </summary>
    private async void AddAlarmCode()
    {
        try
        {
            // The dialog receives the names and code values already in use by every listed code.
            var dialog = new AlarmCodeDialog(AlarmCodes.Select(g => g.Name).ToArray(),
                AlarmCodes.Select(g => g.CodeValue).ToArray());

            bool success = await MaterialDesignDialogHelper.ShowDialog<bool>(dialog);
            if (!success) return;

            var newAlarmCodeDetailed =
                AlarmCodeDetailed.Create(dialog.CodeName, dialog.CodeValue, dialog.Description);

            // The token source cancels after _requestParams.Timeout (10 seconds once initialized)
            // and is disposed as soon as the create call returns.
            using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                newAlarmCodeDetailed = await _httpService.AlarmCodes.CreateAsync(newAlarmCodeDetailed,
                    _requestParams, cancellation.Token);
            }

            // The server's returned object is added, not the locally built one; a null result
            // leaves the list unchanged and reports no error.
            if (newAlarmCodeDetailed is not null)
                AlarmCodes.Add(newAlarmCodeDetailed);
        }
        catch (Exception ex)
        {
            ReportError("Ошибка добавления кода", ex);
        }
    }

    /// <summary>
    /// Reads the full record first because the list only holds summaries, then lets the user edit
    /// it and sends an update.
    /// </summary>
    private async void EditAlarmCode(AlarmCode alarmCode)
    {
        try
        {
            AlarmCodeDetailed alarmCodeDetailed;
            using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                // This token source's timer keeps running while the dialog is open, so the update
                // below uses a fresh one rather than a token that could already have expired.
                alarmCodeDetailed = await _httpService.AlarmCodes.ReadAsync(alarmCode.Id, _requestParams,
                    cancellation.Token);


                // The edited code is left out of both lists, so its own current name and value are
                // not counted as already taken.
                var dialog = new AlarmCodeDialog(alarmCodeDetailed, AlarmCodes.Where(r => r != alarmCode)
                        .Select(g => g.Name).ToArray(), AlarmCodes.Where(r => r != alarmCode).Select(g => g.CodeValue).ToArray());

                bool success = await MaterialDesignDialogHelper.ShowDialog<bool>(dialog);
                if (!success) return;

                // Id and CodesGroups are copied from the server's copy, so the update keeps the
                // code's group memberships, which this dialog does not show.
                alarmCodeDetailed = new AlarmCodeDetailed(alarmCodeDetailed.Id, dialog.CodeName,
                    dialog.CodeValue, dialog.Description, alarmCodeDetailed.CodesGroups);

                using (var updateCancellation = new CancellationTokenSource(_requestParams.Timeout))
                {
                    success = await _httpService.AlarmCodes.UpdateAsync(alarmCodeDetailed.Id, alarmCodeDetailed, _requestParams,
                        updateCancellation.Token);
                }

                if (success)
                {
                    // The search matches by Id rather than by reference, because the entry may
                    // already be a detailed instance from an earlier edit; if it is no longer
                    // listed, the index is -1 and nothing is replaced.
                    int index = FindIndex(AlarmCodes, g => g.Id == alarmCodeDetailed.Id);
                    if (index >= 0)
                        AlarmCodes[index] = alarmCodeDetailed;
                }
            }
        }
        catch (Exception ex)
        {
            ReportError("Ошибка изменения кода", ex);
        }
    }

    private async void DeleteAlarmCode(AlarmCode alarmCode)
    {
        try
        {
            // Nothing is sent unless the user confirms in the yes/no dialog.
            if (!await ApproveDeletingAsync())
                return;

            using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                bool success = await _httpService.AlarmCodes.DeleteAsync(alarmCode.Id, _requestParams,
                    cancellation.Token);

                if (success)
                    AlarmCodes.Remove(alarmCode);
            }
        }
        catch (Exception ex)
        {
            ReportError("Ошибка удаления кода", ex);
        }
    }

    /// <summary>
    /// Results are appended to whatever the collection already holds; it is cleared only when the
    /// service returns null or the call throws.
    /// </summary>
    private async void LoadAlarmCode()
    {
        try
        {
            IReadOnlyList<AlarmCode> result;
            using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                result = await _httpService.AlarmCodes.ReadAllDescriptionsAsync(
                    _requestParams, cancellation.Token);
            }

            if (result is null)
            {
                AlarmCodes.Clear();
                return;
            }

            for (int i = 0; i < result.Count; i++)
                AlarmCodes.Add(result[i]);
        }
        catch (Exception ex)
        {
            AlarmCodes.Clear();

            ReportError("Ошибка загрузки списка QR кодов", ex);
        }
    }

    private async void AddCodesGroup()
    {
        try
        {

            // Passes the live AlarmCodes collection so the dialog can offer every code for
            // selection, together with the names of the other groups.
            var dialog = new CodesGroupDialog(AlarmCodes,
                CodesGroup.Select(g => g.Name).ToArray());

            bool success = await MaterialDesignDialogHelper.ShowDialog<bool>(dialog);
            if (!success) return;

            // Only codes whose checkbox is set in FilteredCheckableAlarmCodes become members of
            // the new group.
            var newCodesGroupDetailed = CodesGroupDetailed.Create(dialog.GroupName, dialog.GroupDescription,
                    dialog.FilteredCheckableAlarmCodes.Where(r => r.IsChecked).Select(r => r.AlarmCode).ToList());

            using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                newCodesGroupDetailed = await _httpService.CodesGroups.CreateAsync(newCodesGroupDetailed,
                    _requestParams, cancellation.Token);

                if (newCodesGroupDetailed is not null)
                    CodesGroup.Add(newCodesGroupDetailed);
            }
        }
        catch (Exception ex)
        {
            ReportError("Ошибка добавления группы кодов", ex);
        }
    }

    private async void EditCodesGroup(CodesGroup group)
    {
        try
        {
            CodesGroupDetailed codesGroupDetailed;
            using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                // Same two-step pattern as EditAlarmCode: read the detailed group, show the
                // dialog, then update with a separate token source.
                codesGroupDetailed = await _httpService.CodesGroups.ReadAsync(group.Id,
                    _requestParams, cancellation.Token);


                var dialog = new CodesGroupDialog(codesGroupDetailed, AlarmCodes,
                        CodesGroup.Where(r => r != group).Select(r => r.Name).ToArray());

                bool success = await MaterialDesignDialogHelper.ShowDialog<bool>(dialog);
                if (!success) return;

                // The membership list is rebuilt entirely from the checked dialog items, so an
                // unchecked code leaves the group when the update succeeds.
                codesGroupDetailed = new CodesGroupDetailed(codesGroupDetailed.Id, dialog.GroupName,
                    dialog.GroupDescription,
                    dialog.FilteredCheckableAlarmCodes.Where(r => r.IsChecked).Select(r => r.AlarmCode).ToList());

                using (var updateCancellation = new CancellationTokenSource(_requestParams.Timeout))
                {
                    success = await _httpService.CodesGroups.UpdateAsync(codesGroupDetailed.Id, codesGroupDetailed, _requestParams,
                        updateCancellation.Token);
                }

                if (success)
                {
                    int index = FindIndex(CodesGroup, g => g.Id == codesGroupDetailed.Id);
                    if (index >= 0)
                        CodesGroup[index] = codesGroupDetailed;
                }
            }
        }
        catch (Exception ex)
        {
            ReportError("Ошибка изменения группы кодов", ex);
        }
    }

    private async void DeleteCodesGroup(CodesGroup group)
    {
        try
        {
            if (!await ApproveDeletingAsync())
                return;

            using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                bool success = await _httpService.CodesGroups.DeleteAsync(group.Id, _requestParams,
                    cancellation.Token);

                if (success)
                    CodesGroup.Remove(group);
            }
        }
        catch (Exception ex)
        {
            ReportError("Ошибка удаления группы кодов", ex);
        }
    }

    /// <summary>
    /// Same load pattern as LoadAlarmCode: append on success, clear on a null result or an
    /// exception.
    /// </summary>
    private async void LoadCodesGroups()
    {
        try
        {
            IReadOnlyList<CodesGroup> result;
            using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                result = await _httpService.CodesGroups.ReadAllDescriptionsAsync(
                    _requestParams, cancellation.Token);
            }

            if (result is null)
            {
                CodesGroup.Clear();
                return;
            }

            for (int i = 0; i < result.Count; i++)
                CodesGroup.Add(result[i]);
        }
        catch (Exception ex)
        {
            CodesGroup.Clear();

            ReportError("Ошибка загрузки списка групп кодов", ex);
        }
    }

    private async void AddRule()
    {
        try
        {
            // The rule dialog gets the current code groups, channel groups, existing rule names
            // and the shared CodeRules choices.
            var dialog = new AlarmConditionCodeDialog(CodesGroup, ChannelsGroups,
                Rules.Select(r => r.Name).ToArray(), CodeRules);

            bool success = await MaterialDesignDialogHelper.ShowDialog<bool>(dialog);
            if (!success) return;

            // The condition expression is a string built from the dialog's ItemRule and
            // ChannelRule; each checked group item is cast to AlarmConditionCodesGroup, so an item
            // of another type throws and the catch reports it.
            var newCodeAlarmCondition = CodeAlarmCondition.Create(dialog.ConditionName,
                    dialog.Description,
                    AlarmConditionExpressionBuilder.ToString(dialog.ItemRule, dialog.ChannelRule),
                    dialog.CheckableGroups.Where(r => r.IsChecked).Select(r => ((AlarmConditionCodesGroup)r).CodesGroup).ToList(),
                    dialog.CheckableChannelsGroups.Where(r => r.IsChecked).Select(r => r.ChannelsGroup).ToList());

            using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                newCodeAlarmCondition = await _httpService.CodeAlarmConditions.CreateAsync(
                    newCodeAlarmCondition, _requestParams, cancellation.Token);
            }

            if (newCodeAlarmCondition is not null)
                Rules.Add(newCodeAlarmCondition);
        }
        catch (Exception ex)
        {
            ReportError("Ошибка добавления правила", ex);
        }
    }

    private async void EditRule(AlarmConditionDescription rule)
    {
        try
        {
            CodeAlarmCondition codeAlarmCondition;
            using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                codeAlarmCondition = await _httpService.CodeAlarmConditions.ReadAsync(rule.Id,
                    _requestParams, cancellation.Token);


                // The edited rule is left out of the name list, so keeping its own name does not
                // count as a clash.
                var dialog = new AlarmConditionCodeDialog(codeAlarmCondition, CodesGroup, ChannelsGroups,
                    Rules.Where(r => r != rule).Select(r => r.Name).ToArray(), CodeRules);

                bool success = await MaterialDesignDialogHelper.ShowDialog<bool>(dialog);
                if (!success) return;

                // Every field except Id comes from the dialog, so the update replaces the whole
                // rule, including both group selections.
                codeAlarmCondition = new CodeAlarmCondition(codeAlarmCondition.Id, dialog.ConditionName, dialog.Description,
                    AlarmConditionExpressionBuilder.ToString(dialog.ItemRule, dialog.ChannelRule),
                    dialog.CheckableGroups.Where(r => r.IsChecked).Select(r => ((AlarmConditionCodesGroup)r).CodesGroup).ToList(),
                    dialog.CheckableChannelsGroups.Where(r => r.IsChecked).Select(r => r.ChannelsGroup).ToList());

                using (var updateCancellation = new CancellationTokenSource(_requestParams.Timeout))
                {
                    success = await _httpService.CodeAlarmConditions.UpdateAsync(codeAlarmCondition.Id,
                        codeAlarmCondition, _requestParams, updateCancellation.Token);
                }

                if (success)
                {
                    int index = FindIndex(Rules, g => g.Id == codeAlarmCondition.Id);
                    if (index >= 0)
                        Rules[index] = codeAlarmCondition;
                }
            }
        }
        catch (Exception ex)
        {
            ReportError("Ошибка изменения правила", ex);
        }
    }

    private async void DeleteRule(AlarmConditionDescription rule)
    {
        try
        {
            if (!await ApproveDeletingAsync())
                return;

            using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                bool success = await _httpService.CodeAlarmConditions.DeleteAsync(rule.Id,
                    _requestParams, cancellation.Token);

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
    /// Fills Rules with the summaries of code alarm conditions, using the same append,
    /// clear-on-null and clear-on-failure pattern.
    /// </summary>
    private async void LoadRules()
    {
        try
        {
            IReadOnlyList<AlarmConditionDescription> result;
            using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                result = await _httpService.CodeAlarmConditions.ReadAllDescriptionsAsync(
                    _requestParams, cancellation.Token);
            }

            if (result is null)
            {
                Rules.Clear();
                return;
            }

            for (int i = 0; i < result.Count; i++)
                Rules.Add(result[i]);
        }
        catch (Exception ex)
        {
            Rules.Clear();

            ReportError("Ошибка загрузки списка правил", ex);
        }
    }

    /// <summary>
    /// Loads channel groups, which this view only reads; they feed the channel selection in the
    /// rule dialogs.
    /// </summary>
    private async void LoadGroups()
    {
        try
        {
            IReadOnlyList<ChannelsGroup> result;
            using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
            {
                result = await _httpService.ChannelsGroups.ReadAllDescriptionsAsync(
                    _requestParams, cancellation.Token);
            }

            if (result is null)
            {
                ChannelsGroups.Clear();
                return;
            }

            for (int i = 0; i < result.Count; i++)
                ChannelsGroups.Add(result[i]);
        }
        catch (Exception ex)
        {
            ChannelsGroups.Clear();

            ReportError("Ошибка загрузки списка групп каналов", ex);
        }
    }

    /// <summary>
    /// Stays at its default value until OnModelInitalized runs; every command and loader reads its
    /// Timeout and passes it on as the request parameters.
    /// </summary>
    private RequestParameters _requestParams;
    protected override void OnModelInitalized()
    {
        base.OnModelInitalized();

        // The server address comes from the active server's data through GetServerUri.
        var server = Model.Data.ActiveServer;
        var data = server.Data;
        var serverUri = GetServerUri(data);

        _requestParams = new RequestParameters
        {
            ServerAddress = serverUri,
            Timeout = TimeSpan.FromSeconds(10),
        };

        // The four loaders are async void, so each runs until its first await and this method
        // returns before any data arrives; the requests may finish in any order.
        LoadAlarmCode();
        LoadCodesGroups();
        LoadRules();
        LoadGroups();
    }

    /// <summary>
    /// Navigates back to the storage settings view, handing over the same model, view container and
    /// HTTP service.
    /// </summary>
    protected override void Back()
    {
        NavigationManager.NavigateTo<StorageSettingsView, StorageSettingsViewModel,
            DataModel>(Model, ViewContainer, _httpService, null);
    }

    /// <summary>
    /// Linear scan that returns the first matching index or -1; for example, with Ids [4, 7, 9] and
    /// a predicate matching Id 7, it returns 1.
    /// </summary>
    static int FindIndex<T>(IReadOnlyList<T> list, Func<T, bool> predicate)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (predicate(list[i]))
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Overwrites ConnectError, so only the latest error is shown, for example "Ошибка удаления
    /// кода: " followed by the exception message.
    /// </summary>
    private void ReportError(string msg, Exception ex)
    {
        ConnectError = $"{msg}: {ex.Message}";
    }

    /// <summary>
    /// Returns the yes/no dialog's result; the delete methods continue only when it is true.
    /// </summary>
    private static Task<bool> ApproveDeletingAsync()
    {
        var dialog = new YesNoSimpleModalDialog
        {
            Title = "ПОДТВЕРЖДЕНИЕ УДАЛЕНИЯ",
            MainText = "Вы действительно хотите удалить элемент?"
        };

        return MaterialDesignDialogHelper.ShowDialog<bool>(dialog);
    }
}
