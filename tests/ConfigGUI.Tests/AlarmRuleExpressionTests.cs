using ConfigGUI.Resources.Dialog;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.AlarmEvents;
using Xunit;
using Relation = TelreRex.Analytics.SDK.ObjectsToGroupRelationType;

namespace ConfigGUI.Tests;

/// <summary>
/// Alarm rules for codes: the rule dialog writes its two choices as an expression, which
/// the analytics server parses and checks; the dialog reads it back when the rule is edited.
/// </summary>
public class AlarmRuleExpressionTests
{
    private sealed class Reporter : AlarmCheckerBase<CodesGroup>.IParseErrorsReporter
    {
        public void UnknownOperator(string token) => Assert.Fail(token);
        public void InvalidTokensLength(string expressionString, int expectedLength) => Assert.Fail(expressionString);
        public void UnknownCondition(string token) => Assert.Fail(token);
    }

    [Fact]
    public void TheServerChecksACodeRuleAsTheDialogWroteIt()
    {
        var staff = new CodesGroup(Guid.NewGuid(), "Staff", null);
        var visitors = new CodesGroup(Guid.NewGuid(), "Visitors", null);
        var gate = new ChannelsGroup(Guid.NewGuid(), "Gate", null);
        var expression = AlarmConditionExpressionBuilder.ToString(new ItemRule("Not staff", Relation.ObjectNotInAnySets),
            new ItemRule("At the gate", Relation.ObjectInAnySets));

        Assert.True(CodeAlarmChecker.TryCreate(new CodeAlarmCondition(Guid.NewGuid(), "Stranger at the gate", null, expression,
            [staff], [gate]), new Reporter(), out var checker));
        Assert.True(checker.IsTriggered([visitors], [gate], out _, out _));
        Assert.False(checker.IsTriggered([staff], [gate], out _, out _));

        Assert.True(AlarmConditionExpressionBuilder.TryParse(expression, out var itemRule, out var channelRule));
        Assert.Equal((Relation.ObjectNotInAnySets, Relation.ObjectInAnySets), (itemRule.Type, channelRule.Type));
    }
}
