using Microsoft.Extensions.Logging;
using System.Net.Sockets;
using TelreRex.Analytics.ParkingInfo;
using Newtonsoft.Json;
using BCrypt.Net;
using Newtonsoft.Json.Linq;
using TelreRex.Analytics.Core.SocketManager;

namespace TelreRex.Analytics.Core
{
}
