using System.Windows;
using TelreRex.Play;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The region of an analytics event, named by the event's type.
    /// </summary>
    public class EventDrawable : RegionDrawable
    {
        public EventDrawable(string id, string name, Rect region) : base(id, region)
        {
            Name = name;
        }

        public EventDrawable(string id, string name, System.Drawing.RectangleF region) : this(id, name, region.ToWpfRect())
        {
        }

        public string Name { get; }

        protected override string Label => Name;
    }
}
