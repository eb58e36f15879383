using System;

#nullable enable
#pragma warning disable CAC001

namespace TelreRex.Play.Rendering;

/// <summary>
/// Represents a holder for explicitly sized image data, allowing for resizing and accessing data.
/// </summary>
public interface IImageHolder : IDisposable
{
    /// <summary>
    /// Gets a pointer to the image data.
    /// </summary>
    IntPtr Data { get; }

    /// <summary>
    /// Gets the width of the image in pixels.
    /// </summary>
    int Width { get; }

    /// <summary>
    /// Gets the height of the image in pixels.
    /// </summary>
    int Height { get; }

    /// <summary>
    /// Gets the stride (bytes per row) of the image data.
    /// </summary>
    int Stride { get; }

    /// <summary>
    /// Ensures the holder is initialized with the specified dimensions.
    /// </summary>
    /// <param name="width">The desired width.</param>
    /// <param name="height">The desired height.</param>
    void Ensure(int width, int height);
}

/// <summary>
/// Represents a typed holder for explicitly sized image data.
/// </summary>
/// <typeparam name="TImage">The type of the image.</typeparam>
public interface IImageHolder<out TImage> : IImageHolder
{
    /// <summary>
    /// Gets the image value.
    /// </summary>
    TImage Image { get; }
}
