using TelreRex.IPCamsDesc;
using Xunit;

namespace TelreRex.Onvif.Tests;

public class CatalogueTests
{
    [Fact]
    public void FindsAModelInTheEmbeddedCatalogueAndFallsBackForAnUnknownOne()
    {
        var catalogue = IPCamDescriptionsReader.LoadFromResources(null);

        var onvif = catalogue.GetModelFor(8192);
        Assert.Equal(("Generic", "ONVIF", true), (onvif.Brand, onvif.Name, onvif.IsOnvif));
        // The alias inherits the URLs of the type it names; the old number 100 maps to it.
        var rtsp = catalogue.GetModelFor(100);
        Assert.Equal(("RTSP H.264", "/stream1"), (rtsp.Name, rtsp.PossibleUrls[0].Url));
        Assert.Equal("MJPEG", catalogue.GetModelFor(101).Name);
        Assert.Same(CameraModelDescription.UnknownJpegModel, catalogue.GetModelFor(5000));

        Assert.True(((IPCamModelType)8192).IsContinuesPTZ(IPCamDescriptionList.Instance));
    }
}
