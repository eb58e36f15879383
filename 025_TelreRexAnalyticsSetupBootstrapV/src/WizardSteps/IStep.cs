namespace TelreRex.Analytics.SetupBootstrap.WizardSteps
{
    /// <summary>
    /// A step of the installer wizard: the state that its page shows and edits.
    /// </summary>
    public interface IStep
    {
        /// <summary>
        /// Whether the wizard may go on from this step.
        /// </summary>
        bool CanGoNext { get; }
    }
}
