using System.Windows;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The region of a person seen without a face mask, named by the event's description.
    /// </summary>
    public class NoFaceMaskEventDrawable : EventDrawable
    {
        public NoFaceMaskEventDrawable(string id, string description, Rect region) : base(id, description, region)
        {
        }
    }
}
