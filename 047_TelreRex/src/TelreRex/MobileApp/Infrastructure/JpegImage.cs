namespace TelreRex.MobileApp.Infrastructure
{
    /// <summary>
    /// A still picture taken from a video view (a screenshot or a preview).
    /// </summary>
    public class JpegImage
    {
    }
}
