using TelreRex.Play;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// An object that the analytics follows in the frame, named by its class.
    /// </summary>
    public class ObjectDrawable : RegionDrawable
    {
        public ObjectDrawable(string name, System.Drawing.RectangleF boundingBox) : base(null, boundingBox.ToWpfRect())
        {
            Name = name;
        }

        public string Name { get; }

        protected override string Label => Name;
    }
}
