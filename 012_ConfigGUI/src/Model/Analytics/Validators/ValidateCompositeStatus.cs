/*
 * Result of validating one detector: its name, its module type, and the groups that failed.
 */
using ConfigGUI.ViewModel.EditChannelModules;

namespace ConfigGUI.Model.Analytics.Validators
{
    public class ValidateCompositeStatus
    {
        public string DetectorGroupName { get; set; }

        public AnaliticsModuleType ModuleType { get; set; }

        public ValidateStatus[] Status { get; set; }

        /// <summary>
        /// True when at least one group reported errors.
        /// </summary>
        public bool HasErrors => Status.Length > 0;
    }
}
