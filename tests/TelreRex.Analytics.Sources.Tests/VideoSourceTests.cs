using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.Tests;

public class VideoSourceTests
{
    private static IVideoSource Open(string uri) => Plugins.Factory().CreateVideoSource(new Uri(uri));

    [Fact]
    public void A_folder_of_pictures_plays_in_name_order_with_a_jpeg_of_each()
    {
        var folder = Media.NewFolder();
        // Written out of name order, each picture as wide as its name says.
        foreach (var width in new[] { 48, 16, 64, 32 })
            Media.Make($"-f lavfi -i color=size={width}x16 -frames:v 1", Path.Combine(folder, $"{width:D3}.png"));
        using var source = Open("images://" + folder);
        var ended = false;
        ((IFileSource)source).StreamEnded += _ => ended = true;

        var frames = Plugins.Read(source, 4);

        Assert.Equal(new[] { 0, 1, 2, 3 }, frames.Select(f => f.ID));
        Assert.Equal(new[] { 16, 32, 48, 64 }, frames.Select(f => f.Raster.Width));
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, frames[0].SourceImage!.Data.Take(2));
        Assert.Equal(TimeSpan.FromMilliseconds(25), frames[1].Timestamp - frames[0].Timestamp);
        Assert.Null(source.QueryFrame());
        Assert.True(ended);
    }

    [Fact]
    public void A_folder_of_pictures_steps_back_from_the_frame_last_read()
    {
        var folder = Media.NewFolder();
        Media.Make(Media.Pattern(4), Path.Combine(folder, "%d.png"));
        using var source = Open("images://" + folder);
        var file = (IFileSource)source;

        Plugins.Read(source, 1);
        Thread.Sleep(200); // the decoder reads ahead to the last picture
        Assert.Equal(1, Plugins.Read(source, 1).Single().ID);
        Assert.Equal(25, file.Timestamp);

        file.TrySetPreviousFrame();
        Assert.Equal(0, Plugins.Read(source, 1).Single().ID);
    }

    [Fact]
    public void A_folder_of_one_picture_gives_its_frame()
    {
        var folder = Media.NewFolder();
        Media.Make(Media.Pattern(1), Path.Combine(folder, "0.png"));
        using var source = Open("images://" + folder);

        Assert.Single(Plugins.Read(source, 1));
    }

    [Fact]
    public void An_empty_folder_ends_at_once()
    {
        using var source = Open("images://" + Media.NewFolder());
        var ended = false;
        ((IFileSource)source).StreamEnded += _ => ended = true;

        Assert.Null(source.QueryFrame());
        Assert.True(ended);
    }

    [Fact]
    public void Pictures_with_depth_come_with_their_depth_picture()
    {
        var folder = Media.NewFolder();
        Media.Make(Media.Pattern(2), Path.Combine(folder, "%d.png"));
        Media.Make("-f lavfi -i color=c=blue:size=160x120 -frames:v 2", Path.Combine(folder, "%dd.png"));
        using var source = Open("images3d://" + folder);

        var frames = Plugins.Read(source, 2);

        Assert.IsAssignableFrom<I3DSource>(source);
        Assert.Equal(2, frames.Count);
        Assert.All(frames, f => Assert.Equal((160, 120), (f.Depth!.Width, f.Depth.Height)));
    }

    [Fact]
    public void Grey_pictures_and_pictures_with_alpha_read_as_colour()
    {
        var folder = Media.NewFolder();
        Media.Make("-f lavfi -i color=c=gray:size=160x120 -frames:v 1 -pix_fmt gray", Path.Combine(folder, "0.png"));
        var depth = Media.Make("-f lavfi -i color=c=red:size=160x120 -frames:v 1 -pix_fmt rgba", Path.Combine(folder, "0d.png"));
        using var source = Open("images3d://" + folder);
        using var sample = ImagesSource.CreateVirtualSample(File.ReadAllBytes(depth), RasterType.Bgr24);

        var frame = Assert.Single(Plugins.Read(source, 1));

        Assert.Equal((160, 120), (frame.Raster.Width, frame.Raster.Height));
        // Red in each pixel's three bytes, blue green red.
        var red = Enumerable.Repeat(ImageConverterTests.Bytes(frame.Depth!)[..3], 160 * 120).SelectMany(x => x).ToArray();
        Assert.True(red[2] > 200 && red[0] + red[1] < 20);
        Assert.Equal(red, ImageConverterTests.Bytes(frame.Depth!));
        Assert.Equal(red, ImageConverterTests.Bytes(sample));
    }

    [Fact]
    public void A_picture_that_cannot_be_read_fails_the_reading()
    {
        var folder = Media.NewFolder();
        Media.Make(Media.Pattern(1), Path.Combine(folder, "0.png"));
        using var source = Open("images3d://" + folder);

        Assert.Contains("Depth image not exists", Assert.Throws<ArgumentException>(() => Plugins.Read(source, 1)).Message);
    }

    [Theory]
    [InlineData("file")]
    [InlineData("filecv")]
    public void A_clip_plays_frame_by_frame(string scheme)
    {
        var clip = Media.Make(Media.Pattern(10) + " -c:v libx264 -pix_fmt yuv420p", Path.Combine(Media.NewFolder(), "clip.mp4"));
        using var source = Open($"{scheme}://{clip}");
        var file = (IFileSource)source;

        var frames = Plugins.Read(source, 10);

        Assert.True(source.IsOpen);
        Assert.Equal(10, file.FrameCount);
        Assert.Equal(25, file.FPS);
        Assert.Equal(10, frames.Count);
        Assert.Equal(TimeSpan.FromMilliseconds(40), frames[5].Timestamp - frames[4].Timestamp);
        Assert.All(frames, f => Assert.Equal((160, 120), (f.Raster.Width, f.Raster.Height)));
    }

    [Fact]
    public void A_clip_numbers_its_frames_from_where_it_was_moved_to()
    {
        // Every frame a key frame, so that each seek lands on the frame asked for.
        var clip = Media.Make(Media.Pattern(10) + " -c:v libx264 -g 1 -pix_fmt yuv420p", Path.Combine(Media.NewFolder(), "clip.mp4"));
        using var source = Open($"filecv://{clip}");
        var file = (IFileSource)source;
        var ended = 0;
        file.StreamEnded += _ => ended++;
        Plugins.Read(source, 10);

        Assert.True(file.TrySetPreviousFrame());
        Assert.Equal(8, source.QueryFrame()!.ID);
        Assert.True(file.TrySetPreviousFrame());
        Assert.Equal(7, source.QueryFrame()!.ID);

        file.ChangePosition(file.Start.AddMilliseconds(200));
        var frames = Plugins.Read(source, 5);

        Assert.Equal(new[] { 5, 6, 7, 8, 9 }, frames.Select(f => f.ID));
        Assert.Equal(TimeSpan.FromMilliseconds(200), frames[0].Timestamp - file.Start);
        Assert.Equal(2, ended);

        file.ChangePosition(file.Start + file.Duration);
        var last = source.QueryFrame()!;

        Assert.Equal((9, TimeSpan.FromMilliseconds(360)), (last.ID, last.Timestamp - file.Start));
    }

    [Fact]
    public void A_missing_clip_is_refused()
    {
        var missing = Path.Combine(Media.NewFolder(), "none.mp4");

        Assert.IsType<FileNotFoundException>(Assert.ThrowsAny<Exception>(() => Open("file://" + missing)).InnerException);
        using var unopened = Open("filecv://" + missing);
        Assert.False(unopened.IsOpen);
    }

    [Fact]
    public void Without_a_camera_the_webcam_gives_no_frame()
    {
        using var source = Open("webcam:///0");

        Assert.Null(source.QueryFrame());
    }

    [Fact]
    public void An_unknown_scheme_is_refused()
    {
        Assert.Contains("Unknown URI scheme", Assert.ThrowsAny<Exception>(() => Open("nosuch://x")).Message);
    }
}
