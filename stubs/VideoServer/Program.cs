// Stand-in for the video server, started by hand:
//   dotnet run --project stubs/VideoServer -- [port (7000)] [discovery port (17002)] [protocol version (1)]
//     [ONVIF discovery endpoint (127.0.0.1:3702), a loopback address where camera probes go]
using VideoServer;

var port = args.Length > 0 ? int.Parse(args[0]) : 7000;
var discoveryPort = args.Length > 1 ? int.Parse(args[1]) : 17002;
var protocolVersion = args.Length > 2 ? int.Parse(args[2]) : 1;
using var server = new VideoServerStandIn(Path.Combine(AppContext.BaseDirectory, "server.txt"), port, discoveryPort, protocolVersion);
if (args.Length > 3)
    server.Onvif.DiscoveryEndpoint = System.Net.IPEndPoint.Parse(args[3]);
server.Start();
Console.WriteLine($"Video server stand-in on 127.0.0.1:{server.Port}, discovery on UDP 127.0.0.1:{server.DiscoveryPort}. Ctrl+C stops it.");
var stop = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.TrySetResult(); };
await stop.Task;
