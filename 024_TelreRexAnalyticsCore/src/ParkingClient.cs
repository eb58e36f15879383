using System.Net.Sockets;
using System.Threading.Tasks.Dataflow;
using Newtonsoft.Json;
using OpenCvSharp;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using Microsoft.Extensions.Logging;

namespace TelreRex.Analytics.Core
{
}
