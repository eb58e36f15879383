/*
 * Binds the generic alarm checker to code groups, taking the rule's objects from the condition's
 * Codes and its expression from ExpressionString.
 */
namespace TelreRex.Analytics.Core.AlarmEvents
{
    public class CodeAlarmChecker : AlarmCheckerBase<CodesGroup>
    {
        /// <summary>
        /// Private, so instances come only from TryCreate after the expression has parsed.
        /// </summary>
        private CodeAlarmChecker(CodeAlarmCondition condition, ConditionOperator @operator, SetsOperator<CodesGroup> objectsGroupsCondition,
            SetsOperator<ChannelsGroup> channelsGroupsCondition)
            : base(condition, condition.Codes, @operator, objectsGroupsCondition, channelsGroupsCondition)
        {
        }

        /// <summary>
        /// On a parse failure the reporter has already been told why, and the out checker is null.
        /// </summary>
        public static bool TryCreate(CodeAlarmCondition condition, IParseErrorsReporter reporter, out CodeAlarmChecker codeAlarmChecker)
        {
            if (TryParseExpression(condition.ExpressionString, reporter, out var @operator, out var objectsGroupsCondition,
                out var channelsGroupsCondition))
            {
                codeAlarmChecker = new CodeAlarmChecker(condition, @operator, objectsGroupsCondition, channelsGroupsCondition);
                return true;
            }

            codeAlarmChecker = null;
            return false;
        }
    }
}
