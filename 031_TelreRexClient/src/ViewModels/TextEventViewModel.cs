using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// An event whose result is a text: a plate or wagon number, a code. The feeds' lists filter
    /// and search such events by Number.
    /// </summary>
    public abstract class TextEventViewModel : ChainingEventViewModel
    {
        protected TextEventViewModel(AnalyticsEvent @event, MeasurementUnitsSettings unitsSettings, int confidence)
            : base(@event, unitsSettings, confidence)
        {
        }

        /// <summary>
        /// The recognized text; a kind whose text can be corrected overrides the setter too.
        /// </summary>
        public virtual string Number
        {
            get => null;
            protected set { }
        }
    }
}
