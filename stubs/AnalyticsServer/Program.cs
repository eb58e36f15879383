// Starts the stand-in for the analytics server by hand, for the configuration GUI (012) and the other
// clients of the analytics SDK (013) to connect to:
//     dotnet run --project stubs/AnalyticsServer -- URL        (e.g. http://127.0.0.1:5000)
// It takes the login admin with the password admin, and holds everything in memory until it stops.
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
        await server.WaitForShutdownAsync();
        return 0;
    }
}
