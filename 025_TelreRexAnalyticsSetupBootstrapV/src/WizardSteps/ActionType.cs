namespace TelreRex.Analytics.SetupBootstrap.WizardSteps
{
    /// <summary>
    /// What to do with an install that already exists.
    /// </summary>
    public enum ActionType
    {
        Modify,
        Repair,
        Remove
    }
}
