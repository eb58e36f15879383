/*
 * Builds the alarm-condition dialog for car rules on top of AlarmConditionDialog, with one
 * AlarmConditionCarGroup per car group and one CheckableChannelsGroup per channels group. One
 * constructor starts with nothing checked. The other copies an existing LicensePlateCondition and
 * checks the groups that condition refers to.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TelreRex.Analytics.SDK;
namespace ConfigGUI.Resources.Dialog
{
    public class AlarmConditionCarDialog : AlarmConditionDialog
    {
        /// <summary>
        /// Hint copies this reference at construction, so reassigning the static field affects only
        /// dialogs built afterwards.
        /// </summary>
        public static string AutoHint = "Выберите правило для авто";

        public AlarmConditionCarDialog(ObservableCollection<CarGroup> carGroups, ObservableCollection<ChannelsGroup> channelsGroup, string[] existingRuleNames, ObservableCollection<ItemRule> autoRules) : base(existingRuleNames, autoRules)
        {
            foreach (var group in carGroups)
                CheckableGroups.Add(new AlarmConditionCarGroup(group, false));
            foreach (var group in channelsGroup)
                CheckableChannelsGroups.Add(new CheckableChannelsGroup(group, false));
            Hint = AutoHint;
        }

        public AlarmConditionCarDialog(LicensePlateCondition licensePlateCondition,
            ObservableCollection<CarGroup> carGroups, ObservableCollection<ChannelsGroup> channelsGroup, string[] existingRuleNames, ObservableCollection<ItemRule> autoRules) : base(existingRuleNames, autoRules)
        {
            ConditionName = licensePlateCondition.Name;
            Description = licensePlateCondition.Description;
            // ItemRule and ChannelRule are set only when the expression parses; otherwise they
            // keep what the base constructor left.
            if (AlarmConditionExpressionBuilder.TryParse(licensePlateCondition.ExpressionString, out var itemsRule, out var channelRule))
            {
                ItemRule = itemsRule;
                ChannelRule = channelRule;
            }
            foreach (var group in carGroups)
            {
                // Matching is by ID alone: a condition group missing from carGroups gets no
                // checkbox, and any car group not in the condition starts unchecked.
                bool isSelected = licensePlateCondition.Groups.Any(item => item.ID == group.ID);
                CheckableGroups.Add(new AlarmConditionCarGroup(group, isSelected));
            }
            foreach (var group in channelsGroup)
            {
                // Channels are matched by Id against the condition's Channels list in the same
                // way.
                bool isSelected = licensePlateCondition.Channels.Any(item => item.Id == group.Id);
                CheckableChannelsGroups.Add(new CheckableChannelsGroup(group, isSelected));
            }
            Hint = AutoHint;
        }
    }
}
