namespace TelreRex.Client.SDK;

/// <summary>
/// Условие проверки
/// </summary>
public class ConditionBase : InformationField, IAnalyticsCondition
{
    /// <summary>
    /// Сервер, для которого определено условие
    /// </summary>
    public IServer Server { get; init; }

    
    /// <summary>
    /// Маркер в навигуемом сервере
    /// </summary>
    public Marker Marker { get; set; }

    /// <summary>
    /// Является ли условие удалённым
    /// </summary>
    public bool IsDeleted { get; protected set; }

    /// <summary>
    /// Id and name must not be null, as InformationField enforces.
    /// </summary>
    public ConditionBase(string id, string name, string description) : base(id, name, description)
    {
    }
}
