/*
 * Saves the current frame of a video cell to an image file as a background task. Run queues the
 * task only when the cell has a frame image; the task takes a snapshot, saves it with the title,
 * watermark and format options, calls the success callback and reports the saved path, or reports
 * the exception message on any failure.
 */
using System;
using System.Threading.Tasks;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.ClientCore.Helpers;
using TelreRex.ClientCore.Models;
using TelreRex.Export;

namespace TelreRex.Client.ViewModels;

public class CellSnapshot
{
    VideoCellBaseViewModel VideoCell { get; }
    IBackgroundTaskService BackgroundTaskService { get; }
    IAppOptions AppOptions { get; }
    readonly Action<DateTime> _onSuccess;
    WatermarkInfo WatermarkInfo { get; }
    string? Name { get; }


    public CellSnapshot(VideoCellBaseViewModel videoCell, IBackgroundTaskService backgroundTaskService,
        IAppOptions appOptions, Action<DateTime> onSuccess)
    {
        _onSuccess = onSuccess;
        VideoCell = videoCell ?? throw new ArgumentNullException(nameof(videoCell));
        BackgroundTaskService = backgroundTaskService ?? throw new ArgumentNullException(nameof(backgroundTaskService));
        AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
        // Watermark settings and the channel name are read once here; later changes don't reach
        // this instance.
        WatermarkInfo = new WatermarkInfo(WatermarkInfoProvider.Instance.NeedWatermark,
            WatermarkInfoProvider.Instance.WatermarkText);
        Name = VideoCell.Channel?.Name;

    }

    public void Run()
    {
        if (VideoCell.CurrentFrame.Image is null)
            return;

        var title = Global.Language.SaveFrameSnapshotTitle;
        var text = Name ?? "";
        var config = new BackgroundTaskConfig(title, text, _ =>
        {
            // The save runs on the thread pool, and the frame is captured when the task runs, not
            // when Run is called.
            return Task.Run(ExecuteSaveFrameSnapshot);
        });
        BackgroundTaskService.Add(config);
    }

    BackgroundTaskResult ExecuteSaveFrameSnapshot()
    {
        // Any exception from capturing, saving or the callback becomes a failure result carrying
        // its message.
        try
        {
            var path = SaveSnapshot();
            // The callback gets the cell's current frame timestamp, read separately from the
            // snapshot's own timestamp.
            _onSuccess(VideoCell.CurrentFrame.Timestamp);
            return new SuccessBackgroundTaskResult(Name ?? "",
                BackgroundTaskResult.ConstructTemplate<SaveFrameSnapshotSuccessResultTemplateViewModel>(path));
        }
        catch (Exception exception)
        {
            return new FailureBackgroundTaskResult(Name ?? "",
                BackgroundTaskResult.ConstructTemplate<SaveFrameSnapshotFailureResultTemplateViewModel>(
                    exception.Message));
        }
    }

    private string SaveSnapshot()
    {
        // Throws if the cell isn't ISnapshotable or returns no snapshot; ExecuteSaveFrameSnapshot
        // reports either case as a failure.
        var snapshot = ((ISnapshotable)VideoCell).GetFrameSnapshot();
        if (snapshot is null)
            throw new ArgumentNullException(nameof(snapshot));
        return new SnapshotSaver
        {
            Image = snapshot.Image,
            Timestamp = snapshot.VideoMessage.Timestamp,
            Title = Name,
            DrawTitles = AppOptions.DrawTitlesOnSnapshot,
            DoWatermark = WatermarkInfo.NeedWatermark,
            WatermarkText = WatermarkInfo.WatermarkText,
            Format = AppOptions.FileFormat.Format,
        }.SaveToFile(AppOptions.Paths.SnapshotPath);
    }
}
