/*
 * Builds the alarm-condition dialog for code rules on top of AlarmConditionDialog. It fills
 * CheckableGroups with AlarmConditionCodesGroup items and CheckableChannelsGroups with
 * CheckableChannelsGroup items, in the same order as the input collections. The editing
 * constructor restores name, description and parsed rules from a CodeAlarmCondition before marking
 * its codes and channels as checked.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Resources.Dialog
{
    public class AlarmConditionCodeDialog : AlarmConditionDialog
    {
        /// <summary>
        /// Static, so every new code dialog takes whatever this holds at construction time.
        /// </summary>
        public static string CodeHint = "Выберите правило для кода";
        public AlarmConditionCodeDialog(ObservableCollection<CodesGroup> codeGroups, ObservableCollection<ChannelsGroup> channelsGroup, string[] existingRuleNames, ObservableCollection<ItemRule> codeRules) : base(existingRuleNames, codeRules)
        {
            foreach (var group in codeGroups)
                CheckableGroups.Add(new AlarmConditionCodesGroup(group, false));
            foreach (var group in channelsGroup)
                CheckableChannelsGroups.Add(new CheckableChannelsGroup(group, false));
            Hint = CodeHint;
        }

        public AlarmConditionCodeDialog(CodeAlarmCondition codeAlarmCondition,
            ObservableCollection<CodesGroup> codeGroups, ObservableCollection<ChannelsGroup> channelsGroup, string[] existingRuleNames, ObservableCollection<ItemRule> codeRules) : base(existingRuleNames, codeRules)
        {
            ConditionName = codeAlarmCondition.Name;
            Description = codeAlarmCondition.Description;
            // If parsing fails, ItemRule and ChannelRule are left unchanged, while name,
            // description and group checks are still restored.
            if (AlarmConditionExpressionBuilder.TryParse(codeAlarmCondition.ExpressionString, out var itemsRule, out var channelRule))
            {
                ItemRule = itemsRule;
                ChannelRule = channelRule;
            }
            foreach (var group in codeGroups)
            {
                // If the condition lists codes with Id 3 and 7, only the code groups with those
                // Ids start checked.
                bool isSelected = codeAlarmCondition.Codes.Any(item => item.Id == group.Id);
                CheckableGroups.Add(new AlarmConditionCodesGroup(group, isSelected));
            }
            foreach (var group in channelsGroup)
            {
                bool isSelected = codeAlarmCondition.Channels.Any(item => item.Id == group.Id);
                CheckableChannelsGroups.Add(new CheckableChannelsGroup(group, isSelected));
            }
            // Hint is set last, after every group has been added.
            Hint = CodeHint;
        }
    }
}
