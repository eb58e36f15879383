/*
 * Loads a virtual test archive in the background and serves its PNG frames in a loop. The
 * constructor starts a long-running task that opens the zip named by the id in the virtual tests
 * directory. The task reads info.json into a descriptor and each numbered PNG under Frames, sorts
 * the frames by number and sets both fields together. Until that finishes, or if loading fails,
 * GetNext returns null. Dispose only sets a flag, which the loader checks before each entry and
 * then stops.
 */
using Ionic.Crc;
using Ionic.Zip;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core.Services
{
    public class OverlaysReader : IOverlaysReader, IDisposable
    {
        private const string FramesDirName = "Frames";
        private const string PngExtension = ".png";

        private readonly string _id;
        private VirtualTestDescriptor _descriptor;
        /// <summary>
        /// Assigned once by the background task and read by GetNext without locking; null means the
        /// archive is not loaded yet or the load failed.
        /// </summary>
        private List<(int counter, byte[] data)> _frames;
        private bool _disposed;
        private int _framesCounter;

        public OverlaysReader(string id)
        {
            _id = id;

            Task.Factory.StartNew(() =>
            {
                try
                {
                    (_descriptor, _frames) = ReadArchive();
                }
                catch (Exception)
                {
                }
            }, TaskCreationOptions.LongRunning);
        }

        public void Dispose()
        {
            _disposed = true;
        }

        public void Reset()
        {
            _framesCounter = 0;
        }

        /// <summary>
        /// Wraps around: with three frames, calls return frames 0, 1 and 2, then 0 again; Reset
        /// restarts at frame 0.
        /// </summary>
        public CompressedImage? GetNext()
        {
            if (_frames == null)
            {
                return null;
            }

            if (_framesCounter >= _frames.Count)
            {
                _framesCounter = 0;
            }

            return new CompressedImage(CompressedImageType.Png, _frames[_framesCounter++].data);
        }

        private (VirtualTestDescriptor descriptor, List<(int counter, byte[] data)> frames) ReadArchive()
        {
            var path = Path.Combine(VirtualTestsDescriptionReader.GetVirtualTestsDirectory(), _id);

            VirtualTestDescriptor descriptor = null;
            var frames = new List<(int counter, byte[] data)>();

            using (var zip = ZipFile.Read(path))
            {
                zip.Password = "ARCHIVE_PASSWORD_PLACEHOLDER";
                foreach (var entry in zip)
                {
                    if (_disposed)
                    {
                        throw new OperationCanceledException();
                    }

                    // Only an entry named exactly info.json becomes the descriptor. A frame is a
                    // file whose path begins with Frames, ends in .png, and whose name without the
                    // extension parses as an integer, such as Frames/12.png.
                    if (entry.FileName == "info.json")
                    {
                        using var stream = entry.OpenReader();
                        using var sr = new StreamReader(stream);
                        descriptor = JsonConvert.DeserializeObject<VirtualTestDescriptor>(sr.ReadToEnd());
                    }
                    else if (!entry.IsDirectory
                        && entry.FileName.StartsWith(FramesDirName)
                        && Path.GetExtension(entry.FileName) == PngExtension
                        && int.TryParse(Path.GetFileNameWithoutExtension(entry.FileName), out var frameCounter))
                    {
                        using var stream = entry.OpenReader();
                        var png = new byte[stream.Length];
                        stream.Read(png, 0, png.Length);
                        frames.Add((frameCounter, png));
                    }
                }
            }

            if (descriptor == null)
            {
                throw new FormatException("info.json hasn't been found");
            }

            if (frames.Count == 0)
            {
                throw new FormatException("No one frame hasn't been found");
            }

            // Orders by the parsed number, not by archive order, so 2.png comes before 10.png.
            frames.Sort((x, y) => x.counter.CompareTo(y.counter));

            return (descriptor, frames);
        }
    }
}
