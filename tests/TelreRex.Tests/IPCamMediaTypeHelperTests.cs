using TelreRex.IPCamsDesc;
using Xunit;

namespace TelreRex.Tests;

public class IPCamMediaTypeHelperTests
{
    [Fact]
    public void The_samsung_rtsp_analytics_type_is_a_detector_as_for_rtsp_detection()
    {
        Assert.True(IPCamMediaTypeHelper.IsRTSP_H264_DET(IPCamMediaType.SAMSUNG_RTSP_ANALITICS));
        Assert.True(IPCamMediaType.SAMSUNG_RTSP_ANALITICS.IsDetector());
        Assert.False(IPCamMediaType.RTSP_H264.IsDetector());
    }
}
