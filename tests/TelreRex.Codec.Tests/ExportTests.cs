using System.Globalization;
using TelreRex.Codec.Export;
using TelreRex.Codec.Interop;
using TelreRex.Codec.Muxing;
using Xunit;

namespace TelreRex.Codec.Tests;

public class ExportTests
{
    private readonly string _folder = Media.NewFolder();

    private static unsafe void PushVideo(ExportContext context, byte[] unit, int index, TimestampWatermarkParams stamp)
    {
        fixed (byte* data = unit)
            context.PushVideo((IntPtr)data, unit.Length, TimeSpan.FromMilliseconds(40 * index), Media.IsKeyFrame(unit), stamp);
    }

    private static double Duration(string file)
        => double.Parse(Media.Probe(file, "format=duration")[0].Split('=')[1], CultureInfo.InvariantCulture);

    [Fact]
    public void MkvExportCopiesVideoAndAddsAudioAndSubtitles()
    {
        var units = Media.RedH264(_folder, 2);
        var file = Path.Combine(_folder, "clip.mkv");
        using var context = new ExportContext(ExportType.ExportToMKV, file, 0.8f);
        var packets = 0;
        context.SetCallback(_ => packets++);

        context.Initialize(CodecType.H264, new FrameParams(25, 160, 120), new AudioParams(true, 8000),
            new WatermarkParams(false, [], 0), RotationMode.Rotate0);
        Assert.True(context.IsOpen);
        for (var i = 0; i < units.Count; i++)
            PushVideo(context, units[i], i, new TimestampWatermarkParams(false, [], 0));
        for (var i = 0; i < 20; i++)
            context.PushAudio(new byte[1600], TimeSpan.FromMilliseconds(100 * i));
        context.PushSubtitle("10:00:00", 8, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        context.PushSubtitle("10:00:01", 8, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        context.CloseExport();

        Assert.Equal(50 + 20 + 2, packets);
        Assert.Equal(["codec_name=h264", "codec_name=pcm_s16le", "codec_name=subrip"], Media.Probe(file, "stream=codec_name"));
        Assert.InRange(Duration(file), 1.9, 2.1);
    }

    [Fact]
    public void AviExportBurnsInWatermarksAndTurnsThePicture()
    {
        var units = Media.RedH264(_folder, 1);
        var file = Path.Combine(_folder, "clip.avi");
        using var context = new ExportContext(ExportType.ExportToAvi, file, 1f);
        var tile = Enumerable.Repeat((byte)235, 32 * 40).ToArray();
        var stamp = new TimestampWatermarkParams(true, Enumerable.Repeat((byte)200, 40 * 8).ToArray(), 40);

        context.Initialize(CodecType.H264, new FrameParams(25, 160, 120), new AudioParams(false, 8000),
            new WatermarkParams(true, tile, 32), RotationMode.Rotate90);
        for (var i = 0; i < units.Count; i++)
            PushVideo(context, units[i], i, stamp);
        context.CloseExport();

        Assert.Equal(["codec_name=mjpeg", "height=160", "width=120"], Media.Probe(file, "stream=codec_name,width,height"));
        Assert.InRange(Duration(file), 0.9, 1.1);
        var gray = Media.Make($"-i \"{file}\" -frames:v 1 -f rawvideo -pix_fmt gray", Path.Combine(_folder, "first.gray"));
        Assert.InRange(gray[2 * 120 + 2], 190, 210); // timestamp, top left
        Assert.InRange(gray[80 * 120 + 60], 145, 165); // red (Y 76) half way to the tile's 235
    }

    [Fact]
    public void ExportIntoMissingFolderFailsWithBadFileName()
    {
        using var context = new ExportContext(ExportType.ExportToMKV, Path.Combine(_folder, "none", "clip.mkv"), 1f);

        var error = Assert.Throws<ExportException>(() => context.Initialize(CodecType.H264, new FrameParams(25, 160, 120),
            new AudioParams(false, 8000), new WatermarkParams(false, [], 0), RotationMode.Rotate0));
        Assert.Equal(ExportError.BadFileNameError, error.Error);
    }

    [Fact]
    public unsafe void MuxerWritesMpegTsInMemory()
    {
        var units = Media.RedH264(_folder, 1);
        using var muxer = new MuxerContext(MuxerType.MpegTS);
        var error = Assert.Throws<MuxingException>(() => muxer.Push(IntPtr.Zero, 0, TimeSpan.Zero, true));
        Assert.Equal((int)MuxerError.MustOpenBeforeError, error.ErrorCode);

        muxer.Initialize(CodecType.H264);
        for (var i = 0; i < units.Count; i++)
            fixed (byte* data = units[i])
                muxer.Push((IntPtr)data, units[i].Length, TimeSpan.FromMilliseconds(40 * i), Media.IsKeyFrame(units[i]));
        var stream = muxer.CloseMuxer();

        Assert.Equal(0, stream.Length % 188);
        Assert.All(Enumerable.Range(0, stream.Length / 188), i => Assert.Equal(0x47, stream[i * 188]));
        var file = Path.Combine(_folder, "clip.ts");
        File.WriteAllBytes(file, stream);
        Assert.Equal(["codec_name=h264", "nb_read_frames=25"], Media.Probe(file, "stream=codec_name,nb_read_frames -count_frames"));
    }
}
