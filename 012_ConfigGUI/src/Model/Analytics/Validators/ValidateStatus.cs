/*
 * Result of one validator group: its caption and the messages of its failed rules.
 */
namespace ConfigGUI.Model.Analytics.Validators
{
    public class ValidateStatus
    {
        public string GroupName { get; set; }

        public string[] Errors { get; set; }

        public bool HasErrors => Errors.Length > 0;
    }
}
