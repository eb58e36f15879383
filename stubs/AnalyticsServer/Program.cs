// Starts the stand-in for the analytics server by hand, for the configuration GUI (012) and the other
// clients of the analytics SDK (013) to connect to:
//     dotnet run --project stubs/AnalyticsServer -- URL        (e.g. http://127.0.0.1:5000)
// It takes the login admin with the password admin, and holds everything in memory until it stops.
// It runs no analytics: a line on its standard input stands in for what a channel's camera detects,
// and is sent to the event streams as that event:
//     face CHANNEL INFO     the face of the person whose info (the integration's person id) is INFO
//     plate CHANNEL NUMBER  a licence plate read
using Newtonsoft.Json.Linq;

namespace AnalyticsServer;

internal static class Program
{
    private static async Task<int> Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: dotnet run --project stubs/AnalyticsServer -- URL   (e.g. http://127.0.0.1:5000)");
            return 2;
        }

        await using var server = new Server("admin", "admin");
        var address = await server.StartAsync(args[0]);
        Console.WriteLine($"Stand-in analytics server at {address}: login admin, password admin. Ctrl+C stops it.");
        _ = Task.Run(() => ReadDetections(server));
        await server.WaitForShutdownAsync();
        return 0;
    }

    private static void ReadDetections(Server server)
    {
        while (Console.In.ReadLine() is { } line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length != 3 || !int.TryParse(words[1], out var channel))
                continue;
            var ev = new JObject { ["id"] = Guid.NewGuid().ToString(), ["channel"] = channel, ["timestamp"] = DateTime.UtcNow };
            switch (words[0])
            {
                case "plate":
                    (ev["event"], ev["number"]) = ("LicensePlateRecognition", words[2]);
                    break;
                case "face" when server.Persons.FirstOrDefault(p => p["info"]?.Value<string>() == words[2]) is { } person:
                    (ev["event"], ev["person"]) = ("FaceIdentified", person["id"]);
                    break;
                default:
                    Console.WriteLine($"Not sent: {line}");
                    continue;
            }
            server.PublishEvent("analytics", ev);
            Console.WriteLine($"Sent {ev["event"]} on channel {channel}.");
        }
    }
}
