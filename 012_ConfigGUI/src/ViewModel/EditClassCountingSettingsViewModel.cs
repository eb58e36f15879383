/*
 * Lets the user view, add, edit and delete class-counting rules on the active analytics server.
 * When the model is initialized, it builds request parameters from the server's address with a
 * 10-second timeout, then loads rules and channel groups into observable collections that the view
 * binds to. The add, edit and delete commands open dialogs and send create, read, update or delete
 * calls through the shared HTTP service. Rules changes only after the server returns a non-null
 * object or success. Each handler catches its own exceptions and reports them through
 * ConnectError, and each one reads _requestParams, so OnModelInitalized must run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Helpers.Wpf;
using ConfigGUI.Model.Data;
using ConfigGUI.Resources.Dialog;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel
{
    internal class EditClassCountingSettingsViewModel : HttpServiceViewModel<EditClassCountingSettingsView,
        ConfigGUI.Model.Data.DataModel>
    {
        /// <summary>
        /// Assigned in OnModelInitalized and shared by every request; its Timeout sets the lifetime
        /// of each per-request cancellation source.
        /// </summary>
        private RequestParameters _requestParams;


        /// <summary>
        /// Filled by LoadRules with only the rules not flagged IsDeleted. After successful server
        /// calls, it is appended to, replaced in or removed from, so the view updates through
        /// collection notifications.
        /// </summary>
        public ObservableCollection<ClassCountingCondition> Rules { get; }
        /// <summary>
        /// Channel groups offered as choices in the rule dialogs; filled once by LoadGroups.
        /// </summary>
        public ObservableCollection<ChannelsGroup> ChannelsGroups { get; }

        public ICommand AddRuleCommand { get; }
        public ICommand EditRuleCommand { get; }
        public ICommand DeleteRuleCommand { get; }

        public EditClassCountingSettingsViewModel(AnalyticServiceHttp httpService) : base(httpService)
        {
            AddRuleCommand = new CommandHandler(AddRule, null);
            EditRuleCommand = new CommandWithOneParameterHandler<ClassCountingCondition>(EditRule, null);
            DeleteRuleCommand = new CommandWithOneParameterHandler<ClassCountingCondition>(DeleteRule, null);
            Rules = new ObservableCollection<ClassCountingCondition>();
            ChannelsGroups = new ObservableCollection<ChannelsGroup>();
        }

        /// <summary>
        /// Builds the bound error text from a context message and the exception's message. For
        /// example, a timeout while adding becomes the add-failure text, then ": ", then the
        /// cancellation message.
        /// </summary>
        private void ReportError(string msg, Exception ex)
        {
            ConnectError = msg + ": " + ex.Message;
        }

        /// <summary>
        /// As an async void command handler, it must catch everything itself, because an escaping
        /// exception would not reach any caller. The current names are passed to the dialog so a
        /// new rule can be checked against them.
        /// </summary>
        private async void AddRule()
        {
            try
            {
                string[] ruleNames = Rules.Select(r => r.Name).ToArray();
                var dialog = new ClassCountingConditionDialogView(ruleNames, ChannelsGroups);
                // If the dialog is cancelled, nothing is sent to the server.
                if (await MaterialDesignDialogHelper.ShowDialog<bool>(dialog) == false) return;

                var newClassCountingCondition = ClassCountingCondition.Create(dialog.ConditionName,
                    dialog.Description,
                    new ClassCountingConditionRequest(dialog.ClassType,
                        dialog.Value,
                        dialog.ReactionTimeSpan(),
                        dialog.SelectedGroup,
                        dialog.SelectedRuleType,
                        false));

                // The source cancels the request once the timeout elapses and is disposed as soon
                // as the await finishes.
                using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
                {
                    // The local object is replaced with the one the server returns, so the list
                    // gets the server's version rather than the dialog-built one.
                    newClassCountingCondition = await _httpService.ClassCountingCondition.CreateAsync(
                        newClassCountingCondition,
                        _requestParams, cancellation.Token);
                }

                // A null reply leaves Rules unchanged and reports no error.
                if (newClassCountingCondition != null)
                    Rules.Add(newClassCountingCondition);
            }
            catch (Exception ex)
            {
                ReportError("Ошибка добавления правила", ex);
            }
        }

        /// <summary>
        /// Reads the rule fresh from the server before editing, so the dialog starts from the
        /// stored state rather than the cached list entry.
        /// </summary>
        private async void EditRule(AlarmConditionDescription rule)
        {
            try
            {
                ClassCountingCondition currentClassCountingCondition;
                using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
                {
                    currentClassCountingCondition = await _httpService.ClassCountingCondition.ReadAsync(rule.Id,
                        _requestParams, cancellation.Token);
                }

                // The edited rule's own name is left out, so the dialog's name check does not
                // reject keeping the same name. The match is by reference, so rule must be the very
                // instance held in Rules.
                string[] ruleNames = Rules.Where(r => !ReferenceEquals(r, rule)).Select(r => r.Name).ToArray();
                var dialog = new ClassCountingConditionDialogView(currentClassCountingCondition,
                    ChannelsGroups,
                    ruleNames);

                if (await MaterialDesignDialogHelper.ShowDialog<bool>(dialog) == false) return;

                // Keeps the stored Id and takes every other field from the dialog, so the update
                // targets the same server rule.
                currentClassCountingCondition = new(currentClassCountingCondition.Id,
                    dialog.ConditionName,
                    dialog.Description,
                    new ClassCountingConditionRequest(dialog.ClassType,
                        dialog.Value,
                        dialog.ReactionTimeSpan(),
                        dialog.SelectedGroup,
                        dialog.SelectedRuleType,
                        false));

                using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
                {
                    var success = await _httpService.ClassCountingCondition.UpdateAsync(currentClassCountingCondition.Id,
                        currentClassCountingCondition, _requestParams, cancellation.Token);

                    if (success == true)
                    {
                        // The entry is found by Id rather than by reference, because the list
                        // holds the older object. Setting the indexer swaps in the new object and
                        // raises a Replace notification. If no entry matches, the list stays as it
                        // is.
                        int index = FindIndex(Rules, g => g.Id == currentClassCountingCondition.Id);
                        if (index >= 0)
                            Rules[index] = currentClassCountingCondition;
                    }
                }
            }
            catch (Exception ex)
            {
                ReportError("Ошибка изменения правила", ex);
            }
        }

        private async void DeleteRule(ClassCountingCondition rule)
        {
            try
            {
                // Nothing is sent unless the user confirms in the yes/no dialog.
                if (await ApproveDeletingAsync() == false)
                    return;

                using (var cancellation = new CancellationTokenSource(_requestParams.Timeout))
                {
                    var success = await _httpService.ClassCountingCondition.DeleteAsync(rule.Id, _requestParams,
                        cancellation.Token);
                    // The rule is removed by reference, so rule has to be the instance held in
                    // Rules.
                    if (success == true)
                        Rules.Remove(rule);
                }
            }
            catch (Exception ex)
            {
                ReportError("Ошибка удаления правила", ex);
            }
        }

        /// <summary>
        /// A linear scan that returns the first matching position, or -1 when nothing matches or
        /// the list is empty.
        /// </summary>
        private static int FindIndex<T>(IReadOnlyList<T> list, Func<T, bool> predicate)
        {
            for (int i = 0; i < list.Count; i++)
                if (predicate.Invoke(list[i])) return i;
            return -1;
        }

        /// <summary>
        /// Reads the rule descriptions first, then fetches each full rule one by one, each with its
        /// own timeout. Any failure clears the whole list. For example, with three descriptions, if
        /// the second read fails, the first rule is added and then cleared, leaving Rules empty.
        /// </summary>
        private async void LoadRules()
        {
            try
            {
                IReadOnlyList<AlarmConditionDescription> result =
                    null;
                using (CancellationTokenSource cancellation = new(_requestParams.Timeout))
                {
                    result = await _httpService.ClassCountingCondition.ReadAllDescriptionsAsync(_requestParams,
                        cancellation.Token);
                }

                // A null result from the server is treated as an empty list.
                if (result == null)
                {
                    Rules.Clear();
                    return;
                }

                foreach (var ruleDescription in result)
                {
                    using (CancellationTokenSource cancellation = new(_requestParams.Timeout))
                    {
                        var rule = await _httpService.ClassCountingCondition.ReadAsync(ruleDescription.Id,
                            _requestParams, cancellation.Token);

                        if (!rule.IsDeleted)
                            Rules.Add(rule);
                    }
                }
            }
            catch (Exception ex)
            {
                Rules.Clear();
                ReportError("Ошибка загрузки списка правил", ex);
            }
        }

        /// <summary>
        /// Adds the server's groups in the order they are returned. Any failure, or a null result,
        /// leaves ChannelsGroups empty.
        /// </summary>
        private async void LoadGroups()
        {
            try
            {
                IReadOnlyList<ChannelsGroup> result = null;

                using (CancellationTokenSource cancellation = new(_requestParams.Timeout))
                {
                    result =
                        await _httpService.ChannelsGroups.ReadAllDescriptionsAsync(_requestParams, cancellation.Token);
                }

                if (result == null)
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
        /// The base initialization runs first so that Model is available. _requestParams has to be
        /// assigned before the loads start, because both loads read it.
        /// </summary>
        protected override void OnModelInitalized()
        {
            base.OnModelInitalized();

            AnalyticsServer server = Model.Data.ActiveServer;
            ServerData data = server.Data;
            Uri address = GetServerUri(data);

            _requestParams = new RequestParameters()
            {
                ServerAddress = address,
                Timeout = TimeSpan.FromSeconds(10)
            };

            // Both loads are async void. LoadGroups therefore starts while LoadRules is awaiting
            // its first response, and neither load waits for the other.
            LoadRules();
            LoadGroups();
        }

        protected override void Back()
        {
            // Returns to the storage settings screen, passing along the same model, container and
            // HTTP service.
            NavigationManager.NavigateTo<StorageSettingsView, StorageSettingsViewModel, DataModel>(Model,
                ViewContainer, _httpService, null);
        }

        /// <summary>
        /// Completes with the dialog's result, where true means the user confirmed the deletion.
        /// </summary>
        private static Task<bool> ApproveDeletingAsync()
        {
            var dialog = new YesNoSimpleModalDialog()
            {
                Title = "ПОДТВЕРЖДЕНИЕ УДАЛЕНИЯ",
                MainText = "Вы действительно хотите удалить элемент?"
            };
            return MaterialDesignDialogHelper.ShowDialog<bool>(dialog);
        }
    }
}
