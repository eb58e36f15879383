/*
 * Maps a channel's status and average properties to a working status through a list of rules.
 * Rules are registered with CreateWarning or CreateFailed. Check scans the rules once per status
 * in _statusPriorities and returns the first matching rule's status, or Success when no condition
 * holds.
 */
using TelreRex.Analytics.Core.MetricsExporting;
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Types;

internal class StatusBag
{
    public ChannelStatus Status { get; }
    public AveragePropertiesBag AveragePropertiesBag { get; }
    
    public StatusBag(ChannelStatus status, AveragePropertiesBag averagePropertiesBag)
    {
        Status = status;
        AveragePropertiesBag = averagePropertiesBag;
    }
}

internal class Rule
{
    public Func<StatusBag, bool> Condition { get; }
    public WorkingStatusInfo RequestedStatus { get; }
    
    private Rule(Func<StatusBag, bool> condition, WorkingStatusInfo status)
    {
        // A null condition or status throws here, so every stored rule can be invoked and read
        // without further checks.
        Condition = condition ?? throw new ArgumentNullException(nameof(condition));
        RequestedStatus = status ?? throw new ArgumentNullException(nameof(status));
    }
    
    public static Rule FailedRule(Func<StatusBag, bool> condition, StatusCause cause) =>
        new(condition, WorkingStatusInfo.Failed(cause));
    
    public static Rule WarningRule(Func<StatusBag, bool> condition, StatusCause cause) =>
        new(condition, WorkingStatusInfo.Warning(cause));
}

internal class ChannelRules
{
    private List<Rule> Rules { get; } = new();
    private readonly WorkingStatusInfo _defaultStatus = WorkingStatusInfo.Success();
    private readonly HashSet<WorkingStatus>  _statusPriorities = new() {WorkingStatus.Failed, WorkingStatus.Warning};

    public WorkingStatusInfo Check(StatusBag channelStatus)
    {
        // Within each priority pass the rules are scanned in insertion order, so a condition can
        // run once per pass; only rules whose status is in _statusPriorities can ever be chosen.
        var actualRule = _statusPriorities
            .Select(status => Rules
                .Where(rule => rule.Condition.Invoke(channelStatus))
                .FirstOrDefault(x => x.RequestedStatus.Status == status))
            .FirstOrDefault(rule => rule != null);

        // With no matching rule, the same Success instance is returned on every call.
        return actualRule != null
            ? actualRule.RequestedStatus
            : _defaultStatus;
    }
    
    private void Add(Rule rule)
    {
        Rules.Add(rule);
    }
    
    public void CreateWarning(Func<StatusBag, bool> condition, StatusCause cause) => 
        Add(Rule.WarningRule(condition, cause));

    public void CreateFailed(Func<StatusBag, bool> condition, StatusCause cause) => 
        Add(Rule.FailedRule(condition, cause));
}
