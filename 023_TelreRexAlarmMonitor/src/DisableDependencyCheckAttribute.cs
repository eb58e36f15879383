namespace TelreRex.AlarmMonitor
{
    /// <summary>
    /// Marks a view-model property whose value is a child view model that the widget creates and
    /// destroys itself, so that no dependency check follows it; it changes nothing at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class DisableDependencyCheckAttribute : Attribute
    {
    }
}
