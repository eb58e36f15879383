/*
 * Builds alarm checkers over car groups from license plate conditions, passing the condition's own
 * groups and its parsed expression to the base checker.
 */
#nullable disable


namespace TelreRex.Analytics.Core.AlarmEvents
{
    public class AutoAlarmChecker : AlarmCheckerBase<CarGroup>
    {
        private AutoAlarmChecker(LicensePlateCondition condition,
                                 ConditionOperator @operator,
                                 SetsOperator<CarGroup> objectsGroupsCondition,
                                 SetsOperator<ChannelsGroup> channelsGroupsCondition) :

            base(condition, condition.Groups, @operator, objectsGroupsCondition, channelsGroupsCondition)
        {
        }

        /// <summary>
        /// Returns null when the expression string fails to parse; because the constructor is
        /// private, this is the only way to get an instance.
        /// </summary>
        public static AutoAlarmChecker TryCreate(LicensePlateCondition condition, IParseErrorsReporter reporter)
        {
            return TryParseExpression(condition.ExpressionString, reporter, out var @operator, out var objectGroupsConditions, out var channelsGroupsConditions) ?
                new AutoAlarmChecker(condition, @operator, objectGroupsConditions, channelsGroupsConditions) : null;
        }
    }
}
