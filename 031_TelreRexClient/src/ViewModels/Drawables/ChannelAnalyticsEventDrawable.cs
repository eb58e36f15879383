using System.Windows;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The region of an event that a camera's own analytics reported.
    /// </summary>
    public class ChannelAnalyticsEventDrawable : RegionDrawable
    {
        public ChannelAnalyticsEventDrawable(string id, string description, Rect region) : base(id, region)
        {
            Description = description;
        }

        public string Description { get; }

        protected override string Label => Description;
    }
}
