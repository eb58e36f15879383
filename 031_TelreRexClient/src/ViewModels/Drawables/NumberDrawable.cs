using System.Windows;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A plate or wagon number in the frame, with the number read.
    /// </summary>
    public class NumberDrawable : RegionDrawable
    {
        public NumberDrawable(string id, string description, string number, Rect region) : base(id, region)
        {
            Description = description;
            Number = number;
        }

        public string Description { get; }

        public string Number { get; }

        protected override string Label => string.IsNullOrEmpty(Number) ? Description : $"{Description}: {Number}";
    }
}
