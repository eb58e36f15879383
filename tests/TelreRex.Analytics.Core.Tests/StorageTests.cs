using Microsoft.Extensions.Logging.Abstractions;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Services;

namespace TelreRex.Analytics.Core.Tests;

public sealed class StorageTests : IDisposable
{
    private readonly string _directory = Directory.CreateTempSubdirectory("analytics-store-").FullName;
    private readonly SqliteStorageService _storage;

    public StorageTests()
    {
        _storage = new SqliteStorageService(new StorageConnectionConfiguration
        {
            ConnectionString = $"Data Source={Path.Combine(_directory, "analytics.db")};Pooling=False"
        });
    }

    private static AnalyticsImageData Scene(DateTime time, Action release) =>
        new(new ImageWithId(Guid.NewGuid(), new Lazy<Photo>(() => Photo.FromPixels(new Image<Bgr24>(8, 8))), time), release);

    [Fact]
    public async Task The_image_queue_stores_each_scene_once_and_frees_its_frame()
    {
        var released = 0;
        var scene = Scene(DateTime.Now, () => Interlocked.Increment(ref released));
        using var images = new ImagesService(_storage, NullLogger<IImagesService>.Instance);

        images.SaveImage(scene);
        images.SaveImage(scene);

        Assert.True(await Channels.WaitAsync(() => Volatile.Read(ref released) == 2, TimeSpan.FromSeconds(10)));
        var stored = await images.GetImageAsync(scene.Image.Id.ToString(), CancellationToken.None);
        Assert.Equal(scene.Image.Image.Value.GetJpeg(), stored.Image);
    }

    [Fact]
    public async Task The_memory_store_frees_the_frame_of_a_scene_saved_again()
    {
        var released = 0;
        var scene = Scene(DateTime.Now, () => Interlocked.Increment(ref released));
        var images = new InMemoryImagesService();

        images.SaveImage(scene);
        images.SaveImage(scene);

        Assert.True(await Channels.WaitAsync(() => Volatile.Read(ref released) == 1, TimeSpan.FromSeconds(10)));
        var stored = await images.GetImageAsync(scene.Image.Id, CancellationToken.None);
        Assert.Equal(scene.Image.Image.Value.GetJpeg(), stored.Image);
    }

    [Fact]
    public async Task Retention_removes_the_images_older_than_the_depth()
    {
        var old = Scene(DateTime.Now.AddDays(-3), () => { });
        var recent = Scene(DateTime.Now, () => { });
        await _storage.SaveImage(old, CancellationToken.None);
        await _storage.SaveImage(recent, CancellationToken.None);

        await _storage.CollectOutDateRecordsAsync(TimeSpan.FromDays(1), CancellationToken.None);

        var left = await _storage.GetImagesAsync(new[] { old.Image.Id, recent.Image.Id }, CancellationToken.None);
        Assert.Equal(new[] { recent.Image.Id }, left.Keys);
    }

    public void Dispose() => Directory.Delete(_directory, true);
}
