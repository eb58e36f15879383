/*
 * View model and its parameter that carry the error messages of a failed MKV export for display.
 */
#nullable enable
using Catel.MVVM;

namespace TelreRex.Client.ViewModels
{
    public class MkvExportFailureResultTemplateViewModel : ViewModelBase
    {
        public MkvExportFailureResultTemplateViewModel(MkvExportResultTemplateParameter parameter)
        {
            // A null parameter leaves Errors null; a given parameter must carry a non-null array.
            if (parameter is not null)
                Errors = parameter.Errors ?? throw new ArgumentNullException(nameof(Errors));
        }

        public string[] Errors { get; }
    }

    public sealed class MkvExportResultTemplateParameter
    {
        public MkvExportResultTemplateParameter(string[] errors)
        {
            Errors = errors ?? throw new ArgumentNullException(nameof(errors));
        }

        public string[] Errors { get; }
    }
}
