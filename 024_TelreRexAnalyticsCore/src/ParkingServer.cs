using Microsoft.Extensions.Logging;
using System.Net.Sockets;
using Newtonsoft.Json;
using BCrypt.Net;
using Newtonsoft.Json.Linq;

namespace TelreRex.Analytics.Core
{
}
