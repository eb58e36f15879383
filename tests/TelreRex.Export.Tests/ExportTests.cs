using System.Globalization;
using LazyCache;
using TelreRex.Codec;
using TelreRex.Codec.Tests;
using Xunit;

namespace TelreRex.Export.Tests;

public class ExportTests
{
    private readonly string _folder = Media.NewFolder();
    private readonly ExportTaskProvider _provider = new();

    private ExportTaskInfo Info(double seconds, bool png = false) => new()
    {
        FilePath = _folder,
        StartTime = ExportSource.Start,
        EndTime = ExportSource.Start.AddSeconds(seconds),
        ExportPngArchive = png,
        NoLimitMjpegExport = true,
    };

    private async Task<ExportTaskResult> ExportAsync(ExportTaskInfo info, IEnumerable<IExportMessage> messages)
    {
        Assert.True(_provider.ValidateInfo(info, out var errors), string.Join(", ", errors));
        using var task = _provider.CreateExportTask(new ExportSource(messages), info, new WatermarkInfo(false, null), new CachingService());
        return await task.Start(new Progress<double>(), CancellationToken.None);
    }

    [Fact]
    public async Task ClipIsExportedWithItsAudioAndTimestampSubtitles()
    {
        // Three seconds recorded, two asked for: the frames from 0 to 2 s, each written once.
        var video = ExportSource.Video(3);
        // A second of 16-bit big-endian samples at 8 kHz in tenths, from the first frame on; the
        // first packet reaches the writer ahead of the first frame.
        var audio = Enumerable.Range(0, 10).Select(i => new ExportAudioMessage
        {
            Data = ExportSource.Data(new byte[1600]),
            Timestamp = ExportSource.Start.AddMilliseconds(100 * i),
            AudioCodecType = CodecType.PCM,
            SampleRate = 8000,
        });

        var result = await ExportAsync(Info(2), audio.Concat<IExportMessage>(video).OrderBy(m => m.Timestamp));

        var file = Assert.IsType<SuccessExportTaskResult>(result).File.FullName;
        Assert.Equal(".mkv", Path.GetExtension(file));
        Assert.Equal(["codec_name=h264", "codec_name=pcm_s16le", "codec_name=subrip"], Media.Probe(file, "stream=codec_name"));
        Assert.Equal(["nb_read_packets=51"], Media.Probe(file, "stream=nb_read_packets -count_packets -select_streams v"));
        var duration = double.Parse(Media.Probe(file, "format=duration")[0].Split('=')[1], CultureInfo.InvariantCulture);
        Assert.InRange(duration, 1.9, 2.1);
    }

    [Fact]
    public async Task FramesStillBufferedAtTheEndOfRecordingAreExported()
    {
        // Two key frames recorded, three seconds asked for: the recording ends before the span does.
        var video = ExportSource.Video(2);
        var source = new ExportSource(video, complete: false);
        using var task = _provider.CreateExportTask(source, Info(3), new WatermarkInfo(false, null), new CachingService());
        source.EndRecording();

        var result = await task.Start(new Progress<double>(), CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(60));

        var file = Assert.IsType<SuccessExportTaskResult>(result).File.FullName;
        Assert.Equal([$"nb_read_packets={video.Count}"], Media.Probe(file, "stream=nb_read_packets -count_packets -select_streams v"));
    }

    [Fact]
    public async Task PngExportWritesEachVideoFrameFromTheKeyFrameOnWithItsDepthFrame()
    {
        var video = ExportSource.Video(1);

        // Frame i's depth frame is i + 1 pixels wide, so that each pair tells whose depth it holds.
        var result = await ExportAsync(Info(1, png: true), video.SelectMany((v, i) => new IExportMessage[] { v, ExportSource.Depth(v, i + 1) }));

        var folder = Assert.IsType<SuccessExportTaskResult>(result).File.FullName;
        var files = Directory.GetFiles(folder).Select(Path.GetFileName).Order().ToArray();
        Assert.Equal(2 * video.Count, files.Length);
        Assert.Equal(["height=120", "width=160"], Media.Probe(Path.Combine(folder, files[0]), "stream=width,height"));
        for (var i = 0; i < video.Count; i++)
        {
            Assert.Equal($"{i:D6}_20240501_100000_{40 * i:D3}.png", files[2 * i]);
            Assert.Equal(files[2 * i].Replace(".png", "d.png"), files[2 * i + 1]);
            // A PNG's width stands big-endian at byte 16, in its header chunk.
            Assert.Equal(i + 1, System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(File.ReadAllBytes(Path.Combine(folder, files[2 * i + 1])).AsSpan(16)));
        }
    }

    [Fact]
    public void InvalidTargetIsRefused()
    {
        var info = new ExportTaskInfo
        {
            FilePath = Path.Combine(_folder, "missing"),
            StartTime = ExportSource.Start,
            EndTime = ExportSource.Start,
        };

        Assert.False(_provider.ValidateInfo(info, out var errors));
        Assert.Equal([ValidationError.ExportStartTimeMoreOrEqualEndTime, ValidationError.ExportFilePathSetWrong,
            ValidationError.ExportCreateFileError], errors);
        info.EndTime = null;
        Assert.False(_provider.ValidateInfo(info, out errors));
        Assert.Contains(ValidationError.ExportEndTimeSetIncorrectly, errors);
        Assert.DoesNotContain(ValidationError.ExportStartTimeMoreOrEqualEndTime, errors);
    }

    [Fact]
    public void UniqueFileNamesCountUpFromTheName()
    {
        File.WriteAllText(Path.Combine(_folder, "clip.mkv"), "");
        File.WriteAllText(Path.Combine(_folder, "clip (1).mkv"), "");

        Assert.Equal(Path.Combine(_folder, "clip (2).mkv"), ExportHelper.GetUniqueFileName(_folder, "clip", ".mkv"));
        Assert.Equal(Path.Combine(_folder, "clip.avi"), ExportHelper.GetUniqueFileName(_folder, "clip", ".avi"));
    }
}
