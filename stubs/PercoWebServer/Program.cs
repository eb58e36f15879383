// Stand-in for the access-control server, started by hand:
//   dotnet run --project stubs/PercoWebServer -- [loopback URL (http://127.0.0.1:8080)] [data file (perco.json beside the program)]
// The data file holds the login and password it lets in and what it serves, in Server's shapes
// (photos in base64); wait times by device id, cars by user id.
using System.Text.Json;

namespace PercoWebServer;

// Not top-level statements: their global Program would clash with the integration service's in its tests.
internal static class Program
{
    private record Data(string Login, string Password, List<Server.User>? Staff, List<Server.User>? Visitors,
        List<Server.VerifyPoint>? Points, Dictionary<uint, List<Server.Car>>? Cars, Dictionary<uint, int>? DeviceWaitSeconds);

    private static async Task Main(string[] args)
    {
        var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "perco.json")), JsonSerializerOptions.Web)!;
        await using var server = new Server(data.Login, data.Password);
        server.Staff.AddRange(data.Staff ?? []);
        server.Visitors.AddRange(data.Visitors ?? []);
        server.Points.AddRange(data.Points ?? []);
        foreach (var (userId, cars) in data.Cars ?? [])
            server.Cars[userId] = cars;
        foreach (var (deviceId, seconds) in data.DeviceWaitSeconds ?? [])
            server.DeviceWaitSeconds[deviceId] = seconds;
        var uri = await server.StartAsync(new Uri(args.Length > 0 ? args[0] : "http://127.0.0.1:8080").Port);
        Console.WriteLine($"Access-control server stand-in on {uri}. Ctrl+C stops it.");
        await server.WaitForShutdownAsync();
    }
}
