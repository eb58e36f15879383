/*
 * Pairs an SDK analytics event with the video frames gathered for it; EventStream fills Object and
 * Scene as matching image messages arrive.
 */
using System.Diagnostics;
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK;
using AnalyticsEvent = TelreRex.Analytics.SDK.AnalyticsEvent;

namespace TelreRex.AnalyticsServer;

internal class ReceivedEvent
{
    public AnalyticsEvent Ev { get; }
    public VideoMessage Scene { get; set; }
    public VideoMessage Object { get; set; }
    public VideoMessage StoredImage { get; set; }
    public VideoMessage StoredDetailImage { get; set; }

    public ReceivedEvent(AnalyticsEvent ev)
    {
        Ev = ev ?? throw new ArgumentNullException(nameof(ev));
    }

    /// <summary>
    /// Because of the Conditional attribute, calls to this method are removed from builds without
    /// DEBUG defined.
    /// </summary>
    [Conditional("DEBUG")]
    public void CheckImages()
    {
        if (Object == null)
            _ = Scene;

        if (StoredImage == null)
            _ = StoredDetailImage;
    }
}
