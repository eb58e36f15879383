/*
 * View model holding the single error text of a failed frame snapshot save; null is rejected.
 */
using Catel.MVVM;

namespace TelreRex.Client.ViewModels
{
    public class SaveFrameSnapshotFailureResultTemplateViewModel : ViewModelBase
    {
        public SaveFrameSnapshotFailureResultTemplateViewModel(string error)
        {
            Error = error ?? throw new ArgumentNullException(nameof(error));
        }

        public string Error { get; }
    }
}
