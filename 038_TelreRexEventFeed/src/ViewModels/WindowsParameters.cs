/*
 * Parameter and result types for the editor view models. The parameters carry the event to edit
 * and, for number events, the directions to offer; EditTextResult returns the edited event or
 * none.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using System.Collections.Generic;

namespace TelreRex.EventFeed.ViewModels
{
    public class AddNumberResult
    {

    }

    public class EditTextResult
    {
        public TextEventViewModel? Event { get; }

		public EditTextResult()
		{
		}

		/// <summary>
		/// Used by the car editor; the wagon editor uses the parameterless constructor, which
		/// leaves Event null.
		/// </summary>
		public EditTextResult(TextEventViewModel @event)
        {
            Event = @event;
        }
    }

    public class EditTextEventParameter<TTextEventViewModel> where TTextEventViewModel : TextEventViewModel
    {
        public TTextEventViewModel TextEvent { get; set; }
    }

    public class EditNumberParameter<TNumberEventViewModel> : EditTextEventParameter<TNumberEventViewModel> where TNumberEventViewModel : NumberEventViewModel
    {
        public IReadOnlyList<MoveDirection> AvailableDirections { get; set; }
    }

    public class EditCodeParameter<TCodeViewModel> : EditTextEventParameter<TCodeViewModel> where TCodeViewModel : CodeEventViewModel
    {
    }
}
