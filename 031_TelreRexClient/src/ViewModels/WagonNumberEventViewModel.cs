/*
 * Presents a wagon number event to the view layer on top of NumberEventViewModel, reading wagon
 * values through the base Event and copying edits from a response back into it before raising
 * change notifications.
 */
using System;
using Catel.Data;
using TelreRex.Client.SDK;
using TelreRex.Utils;

#pragma warning disable IDE1006 // Naming Styles

namespace TelreRex.Client.ViewModels
{
        public class WagonNumberEventViewModel : NumberEventViewModel
    {
        /// <summary>
        /// The constructor hands a WagonNumberEvent to the base, which this cast relies on.
        /// </summary>
        private WagonNumberEvent WagonEvent => (WagonNumberEvent) Event;


        public string WagonType => WagonEvent.WagonType;
        

        public override bool WasEdited => WagonEvent.WasEdited;


        public WagonNumberEventViewModel(WagonNumberEvent @event, MeasurementUnitsSettings unitsSettings) : base(@event, unitsSettings)
        {
        }


        public void SetSpecificProperties() 
        {
        }


        public override void Accept(IEventVisitor visitor)
        {
            // Passing this selects the visitor overload for the wagon view model.
            visitor.Visit(this);
        }


        public void UpdateEvent(WagonNumberEvent response)
        {
            if (response is null)
                throw new ArgumentNullException(nameof(response));
            
            WagonEvent.WasEdited = response.WasEdited;
            WagonEvent.Number = response.Number;
            WagonEvent.Direction = response.Direction;
            
            // Notifications follow the writes so bound views read the new values.
            OnPropertyChanged(nameof(Number));
            OnPropertyChanged(nameof(WasEdited));
            OnPropertyChanged(nameof(Direction));
        }
    }
}
