using TelreRex.IPCamsDesc;
using Xunit;

namespace TelreRex.Onvif.Tests;

public class CatalogueTests
{
    static DominationVersion Version(string version) => new(System.Version.Parse(version));

    [Fact]
    public void FindsAModelInTheEmbeddedCatalogueAndFallsBackForAnUnknownOne()
    {
        var catalogue = IPCamDescriptionsReader.LoadFromResources(null);

        var onvif = catalogue.GetModelFor(8192);
        Assert.Equal(("Generic", "ONVIF", true), (onvif.Brand, onvif.Name, onvif.IsOnvif));
        // The alias inherits the URLs of the type it names; the old number 100 maps to it.
        var rtsp = catalogue.GetModelFor(100);
        Assert.Equal(("RTSP H.264", "/stream1"), (rtsp.Name, rtsp.PossibleUrls[0].Url));
        var mjpeg = catalogue.GetModelFor(101);
        Assert.Equal("MJPEG", mjpeg.Name);
        // Listed from server 2.0.5: older 2.x servers refuse it; the 1.9 branch has no bound.
        Assert.Equal((false, true, true), (mjpeg.IsSupported(Version("2.0.4.0")), mjpeg.IsSupported(Version("2.0.5.0")), mjpeg.IsSupported(Version("1.9.8.0"))));
        Assert.Same(CameraModelDescription.UnknownJpegModel, catalogue.GetModelFor(5000));

        Assert.True(((IPCamModelType)8192).IsContinuesPTZ(IPCamDescriptionList.Instance));
    }
}
