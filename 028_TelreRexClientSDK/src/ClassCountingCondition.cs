/*
 * Holds a condition that counts objects of one class within a channel group, and keeps a readable
 * summary in step with its type and threshold. The summary is rebuilt only by UpdateValue and
 * UpdateData, so it stays null until one of them runs.
 */
using System.Text;

namespace TelreRex.Client.SDK;

public class ClassCountingCondition : ConditionBase
{
    /// <summary>
    /// Контрольная группа видеоканалов
    /// </summary>
    public ChannelsGroup Group  { get; protected set; }
    
    /// <summary>
    /// Контрольная группа видеоканалов
    /// </summary>
    public string ChannelGroupName => Group?.Name ?? "ГРУППА НЕ ЗАДАНА";

    /// <summary>
    /// Контролируемый класс объектов
    /// </summary>
    public Events.ObjectClassType ObjectClass { get; protected set; }
    
    /// <summary>
    /// Пороговое значение проверки
    /// </summary>
    public int Value { get; protected set; }

    /// <summary>
    /// Тип проверки условия
    /// </summary>
    public int ConditionType { get; protected set; }
    
    public string DetailedDescription { get; private set; }

    /// <summary>
    /// Starts from the object-count prefix, then adds a comparison by ConditionType. For example,
    /// type 1 with Value 5 appends the greater-than phrase with 5. Any type other than 0 or 1
    /// leaves only the prefix.
    /// </summary>
    private string GetDetailedDescription()
    {
        var sb = new StringBuilder();
        sb.Append("количество объектов ");
        switch (ConditionType)
        {
            case 0: sb.Append($"меньше {Value}"); break;
            case 1: sb.Append($"больше {Value}"); break;
        }

        return sb.ToString();
    }

    /// <summary>
    /// Changes only the threshold and rebuilds the summary so it shows the new value.
    /// </summary>
    public void UpdateValue(int value)
    {
        Value = value;
        DetailedDescription = GetDetailedDescription();
    }

    public void UpdateData(string name, string description, int conditionType, int value, Events.ObjectClassType classType, ChannelsGroup group, bool isDeleted)
    {
        Name = name;
        Description = description;
        ConditionType = conditionType;
        Value = value;
        ObjectClass = classType;
        Group = group;
        // Must come after ConditionType and Value are set, because the summary reads both.
        DetailedDescription = GetDetailedDescription();
        IsDeleted = isDeleted;
    }

    /// <summary>
    /// Starts with an empty name and description and no group, so ChannelGroupName shows its
    /// placeholder until UpdateData sets a group.
    /// </summary>
    public ClassCountingCondition(string id) : base(id, "", "")
    {
    }
}
