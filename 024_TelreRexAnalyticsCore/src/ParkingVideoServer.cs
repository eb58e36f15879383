using Microsoft.Extensions.Logging;
using System.Net.Sockets;
using System.Threading.Tasks.Dataflow;
using BCrypt.Net;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace TelreRex.Analytics.Core
{
}
