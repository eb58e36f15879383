/*
 * Decides whether an alarm rule fires for a set of object groups and channel groups, using three
 * functions parsed from a space-separated expression string. TryParseExpression turns the first
 * token into a logical combiner and the next two into set comparisons, and a subclass passes these
 * to the constructor together with the rule's own objects. IsTriggered applies the first
 * comparison to the rule's objects and the incoming object groups, and the second to the
 * condition's channels and the incoming channel groups. It then joins the two booleans with the
 * combiner and returns the matched elements of each comparison through out parameters.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Core.AlarmEvents
{
    /// <summary>
    /// The IEquatable constraint matters because Intersect and Except compare groups with the
    /// default equality comparer, which uses IEquatable&lt;T&gt;.Equals.
    /// </summary>
    public abstract class AlarmCheckerBase<TObjectsGroup> where TObjectsGroup : System.IEquatable<TObjectsGroup>
    {
        public AlarmCondition AlarmCondition { get; }

        /// <summary>
        /// Rule-side collection for ObjectsGroupsCondition; the incoming groups are always the
        /// event side.
        /// </summary>
        private IReadOnlyList<TObjectsGroup> AlarmConditionObjects { get; }

        private ConditionOperator Operator { get; }

        private SetsOperator<TObjectsGroup> ObjectsGroupsCondition { get; }

        private SetsOperator<ChannelsGroup> ChannelsGroupsCondition { get; }

        protected AlarmCheckerBase(AlarmCondition alarmCondition, IReadOnlyList<TObjectsGroup> alarmConditionObjects, ConditionOperator @operator, SetsOperator<TObjectsGroup> objectsGroupsCondition, SetsOperator<ChannelsGroup> channelsGroupsCondition)
        {
            AlarmCondition = alarmCondition;
            AlarmConditionObjects = alarmConditionObjects;
            Operator = @operator;
            ObjectsGroupsCondition = objectsGroupsCondition;
            ChannelsGroupsCondition = channelsGroupsCondition;
        }

        /// <summary>
        /// Both set comparisons always run, even when the combiner could decide from the first
        /// alone, so both out lists are always filled. Example: with '| intersect !intersect', rule
        /// objects {A,B}, incoming {B} and no shared channels, the first gives true with [B], the
        /// second gives true with an empty list, and the result is true.
        /// </summary>
        public bool IsTriggered(IEnumerable<TObjectsGroup> objectsGroups, IReadOnlyList<ChannelsGroup> channelsGroups, out IReadOnlyList<TObjectsGroup> triggeredObjectsGroups,
            out IReadOnlyList<ChannelsGroup> triggeredChannelsGroups)
        {
            var objectsGroupCondition = ObjectsGroupsCondition(AlarmConditionObjects, objectsGroups, out triggeredObjectsGroups);
            var channelsGroupsCondition = ChannelsGroupsCondition(AlarmCondition.Channels, channelsGroups, out triggeredChannelsGroups);

            return Operator(objectsGroupCondition, channelsGroupsCondition);
        }

        /// <summary>
        /// Declared with params so a combiner accepts any number of flags; IsTriggered always
        /// passes exactly two.
        /// </summary>
        protected delegate bool ConditionOperator(params bool[] values);
        /// <summary>
        /// Returns whether the rule-side and event-side collections satisfy the comparison, and
        /// outputs the elements the comparison produced.
        /// </summary>
        protected delegate bool SetsOperator<T>(IEnumerable<T> ruleObjects, IEnumerable<T> eventObjects, out IReadOnlyList<T> triggeredObjects);


        /// <summary>
        /// Needs at least three space-separated tokens, and any tokens after the third are ignored.
        /// Splitting on single spaces means a doubled space yields an empty token, which then fails
        /// as an unknown operator or condition. Parsing stops at the first bad token, so the later
        /// out values stay null and the reporter is called at most once.
        /// </summary>
        protected static bool TryParseExpression(string expressionString, IParseErrorsReporter reporter, out ConditionOperator @operator,
            out SetsOperator<TObjectsGroup> codesGroupsCondition, out SetsOperator<ChannelsGroup> channelsGroupsCondition)
        {
            @operator = null;
            codesGroupsCondition = null;
            channelsGroupsCondition = null;

            if (string.IsNullOrWhiteSpace(expressionString))
            {
                // Null or blank input reports the same token-count error as a short expression.
                reporter.InvalidTokensLength(expressionString, 3);
                return false;
            }

            var tokens = expressionString.Split(' ');
            if (tokens.Length < 3)
            {
                reporter.InvalidTokensLength(expressionString, 3);
                return false;
            }

            return TryParseLogicalOperator(tokens[0], reporter, out @operator) &&
                   TryParseSetsOperator(tokens[1], reporter, out codesGroupsCondition) &&
                   TryParseSetsOperator(tokens[2], reporter, out channelsGroupsCondition);
        }

        /// <summary>
        /// '&amp;' folds the flags with AND starting from true, and '|' folds them with OR starting
        /// from false.
        /// </summary>
        private static bool TryParseLogicalOperator(string token, IParseErrorsReporter reporter, out ConditionOperator @operator)
        {
            switch (token)
            {
                case "&":
                    @operator = args => args.Aggregate(true, (acc, value) => acc & value);
                    return true;
                case "|":
                    @operator = args => args.Aggregate(false, (acc, value) => acc | value);
                    return true;

                default:
                    reporter.UnknownOperator(token);
                    @operator = null;
                    return false;
            }
        }

        /// <summary>
        /// Each comparison keeps the duplicate-free result of LINQ Intersect or Except, with rule
        /// objects on the left. 'intersect', 'cod_inc_ev' and 'ev_inc_cond' fire when the
        /// intersection is non-empty. '!intersect' fires when the intersection is empty and still
        /// outputs that empty list. 'cond_except_ev' fires when some rule object is absent from the
        /// event objects and outputs those absent objects.
        /// </summary>
        private static bool TryParseSetsOperator<T>(string token, IParseErrorsReporter reporter, out SetsOperator<T> @operator) where T : System.IEquatable<T>
        {
            switch (token)
            {
                case "intersect":
                    @operator = (IEnumerable<T> ruleObjects, IEnumerable<T> eventObjects, out IReadOnlyList<T> triggeredChannels) =>
                    {
                        // ToList materialises the query once, so Any does not re-run it and the
                        // out value is a list.
                        triggeredChannels = ruleObjects.Intersect(eventObjects).ToList();
                        return triggeredChannels.Any();
                    };

                    return true;

                case "cod_inc_ev":
                    @operator = (IEnumerable<T> ruleObjects, IEnumerable<T> eventObjects, out IReadOnlyList<T> triggeredChannels) =>
                    {
                        triggeredChannels = ruleObjects.Intersect(eventObjects).ToList();
                        return triggeredChannels.Any();
                    };

                    return true;

                case "ev_inc_cond":
                    @operator = (IEnumerable<T> ruleObjects, IEnumerable<T> eventObjects, out IReadOnlyList<T> triggeredChannels) =>
                    {
                        triggeredChannels = ruleObjects.Intersect(eventObjects).ToList();
                        return triggeredChannels.Any();
                    };

                    return true;

                case "!intersect":
                    @operator = (IEnumerable<T> ruleObjects, IEnumerable<T> eventObjects, out IReadOnlyList<T> triggeredChannels) =>
                    {
                        triggeredChannels = ruleObjects.Intersect(eventObjects).ToList();
                        return !triggeredChannels.Any();
                    };

                    return true;
                    
                case "cond_except_ev":
                    @operator = (IEnumerable<T> ruleObjects, IEnumerable<T> eventObjects, out IReadOnlyList<T> triggeredChannels) =>
                    {
                        triggeredChannels = ruleObjects.Except(eventObjects).ToList();
                        return triggeredChannels.Any();
                    };

                    return true;

                default:
                    reporter.UnknownCondition(token);
                    @operator = null;
                    return false;
            }
        }

        /// <summary>
        /// Lets the caller decide how parse failures are recorded; TryParseExpression calls at most
        /// one of these per expression.
        /// </summary>
        public interface IParseErrorsReporter
        {
            void UnknownOperator(string token);
            void InvalidTokensLength(string expressionString, int expectedLength);
            void UnknownCondition(string token);
        }
    }
}
