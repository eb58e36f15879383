using System;
using System.Threading.Tasks;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The dictionary record of a recognized code; Description stays null for a code that the
    /// dictionary does not hold.
    /// </summary>
    public class CodeInfoViewModel : NotifyObject
    {
        private AlarmCodeDescription _description;

        public CodeInfoViewModel(CodeRecognizedEvent codeEvent)
        {
            CodeEvent = codeEvent ?? throw new ArgumentNullException(nameof(codeEvent));
        }

        public CodeRecognizedEvent CodeEvent { get; }

        public string Code => CodeEvent.Text;

        public AlarmCodeDescription Description
        {
            get => _description;
            private set => SetProperty(ref _description, value);
        }

        public bool IsKnown => Description != null;

        public async Task SetSpecificPropertiesAsync(ICodeDictionaryService codeDictionaryService)
        {
            if (codeDictionaryService == null)
                throw new ArgumentNullException(nameof(codeDictionaryService));

            Description = await codeDictionaryService.GetCodeAsync(Code, CodeEvent.OriginalSource).ConfigureAwait(false);
            OnPropertyChanged(nameof(IsKnown));
        }
    }
}
