/*
 * Declares the operations of a video API client: device and camera queries, RTSP URLs for live and
 * archived video, archive range listing, and downloading an archive span into a directory. It is
 * disposable, so implementations can release resources.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.UnifiedVideoApiClient.Types;

namespace TelreRex.UnifiedVideoApiClient;

public interface IHttpVideoClient : IDisposable
{
    Task<DeviceInfo> GetDeviceInfoAsync(CancellationToken cancellationToken = default);
    Task<Cameras> GetCamerasAsync(CancellationToken cancellationToken = default);
    Task<RtspUrl> GetLiveUrlAsync(int cameraId, CancellationToken cancellationToken = default);
    Task<RtspUrl> GetArchiveUrlAsync(int cameraId, DateTime startTime, DateTime? endTime = null, CancellationToken cancellationToken = default);
    Task DownloadArchiveAsync(int cameraId, DateTime startTime, DateTime endTime, string outDirectory, CancellationToken cancellationToken = default);
    Task<DateRange[]> GetArchiveRangesAsync(int cameraId, CancellationToken cancellationToken = default);
}
