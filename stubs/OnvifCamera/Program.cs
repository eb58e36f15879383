// Stand-in for an ONVIF IP camera, by hand: dotnet run --project stubs/OnvifCamera -- [httpPort] [discoveryPort] [user] [password]
using OnvifCamera;

int httpPort = args.Length > 0 ? int.Parse(args[0]) : 8080;
int discoveryPort = args.Length > 1 ? int.Parse(args[1]) : 3702;
using var camera = new CameraServer(httpPort, discoveryPort, args.Length > 2 ? args[2] : "admin", args.Length > 3 ? args[3] : "admin");
camera.Start();
Console.WriteLine($"ONVIF camera stand-in: http://127.0.0.1:{camera.HttpPort}/onvif/device_service, WS-Discovery on 127.0.0.1:{camera.DiscoveryPort}");
await Task.Delay(Timeout.Infinite);
