/*
 * Image-sequence source, registered under the images3d scheme, that pairs each image with a depth
 * image stored next to it. Depth files are excluded from the accepted set. For each accepted file,
 * the depth name is derived and validated, then checked on disk before both images are read into
 * one frame.
 */
using System;
using JetBrains.Annotations;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using System.IO;
using RasterImage = TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources;

[UriVideoSource("images3d")]
[UsedImplicitly]
public class Images3DSource : ImagesSource, I3DSource
{
    private const string DepthSyffix = "d";
    
    public Images3DSource([NotNull] SourceSection sourceConfiguration) : base(sourceConfiguration)
    {
    }
    
    /// <summary>
    /// The main image is read as Gray8 and the depth image as Bgr24; a misnamed or missing depth
    /// file throws instead of yielding a frame without depth.
    /// </summary>
    protected override VideoFrame CreateVideoFrame(long frameTimeStamp, string filename)
    {
        string depthFile = GetDepthFile(filename);
        if (!IsDepthFile(depthFile))
            throw new ArgumentException("File naming error " + depthFile);
        if (!File.Exists(depthFile))
            throw new ArgumentException("Depth image not exists for " + filename);
        
        RasterImage.RasterImage raster = ReadImage(filename, RasterImage.RasterType.Gray8);
        RasterImage.RasterImage depth = ReadImage(depthFile, RasterImage.RasterType.Bgr24);
        
        return CreateVideoFrameCore(frameTimeStamp, raster, depth);
    }

    protected override bool AcceptedFile(string file) 
        => !IsDepthFile(file);
    
    /// <summary>
    /// A depth name is an integer followed by d, such as 17d.png; abcd.png is rejected because abc
    /// is not an integer.
    /// </summary>
    private static bool IsDepthFile(string filePath) 
        => Path.GetFileNameWithoutExtension(filePath) is { } nameWithoutExtension 
           && !string.IsNullOrEmpty(nameWithoutExtension) && nameWithoutExtension.EndsWith(DepthSyffix) 
           && int.TryParse(nameWithoutExtension[..^DepthSyffix.Length], out _);

    /// <summary>
    /// Inserts the suffix before the extension, so dir/17.png becomes dir/17d.png; only
    /// integer-named images pass the later naming check.
    /// </summary>
    private static string GetDepthFile(string imageFile)
    {
        var pathDir = Path.GetDirectoryName(imageFile);
        var nameWithoutExtension = Path.GetFileNameWithoutExtension(imageFile);
        var ext = Path.GetExtension(imageFile);
        return Path.Combine(pathDir, nameWithoutExtension + DepthSyffix + ext);
    }
}
