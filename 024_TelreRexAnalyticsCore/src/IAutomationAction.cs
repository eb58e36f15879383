namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// What an automation rule does when its trigger fires.
    /// </summary>
    public interface IAutomationAction
    {
        string Name { get; set; }
    }
}
