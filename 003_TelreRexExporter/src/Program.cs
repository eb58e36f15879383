/*
 * Starts the exporter as an ASP.NET Core web host. It prints a banner and reads the
 * hardware-acceleration switches from the command line. It then configures Serilog console
 * logging, Kestrel on port 7005, shared JSON settings, cached health checks and singleton job and
 * upload services, and serves static files with an index.html fallback. FFmpegLoader is set up
 * after the build so it can use the app's logger factory, and hardware devices are cleaned up only
 * once RunAsync returns.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using TelreRex.Analytics.Sources.Decoders;
using TelreRex.Exporter;
using TelreRex.Exporter.Api;
using TelreRex.Exporter.ArchiveSource;
using TelreRex.Exporter.Codec;
using TelreRex.Exporter.Services;
using Scalar.AspNetCore;
using Serilog;
using Serilog.Events;
using Serilog.Expressions;
using Serilog.Templates;
using Serilog.Templates.Themes;

namespace TelreRex.Exporter;

internal class Program
{
    internal static async Task Main(string[] args)
    {
        WriteBanner();
        // Runs before the builder exists, so the HardwareDeviceManager flags are set before any
        // service is created or request served.
        ReadArguments(args);

        var builder = WebApplication.CreateBuilder(args);

        builder.AddExporterConfiguration();

        builder.Services.AddSerilog(ConfigureLoger);

        builder.WebHost.ConfigureKestrel(serverOptions =>
        {
            var box = builder.Configuration["IS_IT_JUST_A_BOX"];
            // Only "true", "1", "yes" or "on", in any case, bind every interface. A missing or
            // other value keeps the port reachable from localhost only.
            if (ToSafeBoolean(box))
            {
                serverOptions.ListenAnyIP(7005);
            }
            else
            {
                serverOptions.ListenLocalhost(7005);
            }
            serverOptions.Limits.KeepAliveTimeout = TimeSpan.FromSeconds(5);
        });

        builder.Services.AddProblemDetails();
        builder.Services.AddEndpointsApiExplorer();
        builder.Services.AddAntiforgery();

        builder.Services.AddRequestTimeouts(timeouts =>
        {
            // The "HealthChecks" name is shared by this timeout policy and the output-cache policy
            // below, and AddHealthChecks refers to both by it, so a rename must change all three
            // places.
            timeouts.AddPolicy("HealthChecks", TimeSpan.FromSeconds(5));
        });

        builder.Services.AddOutputCache(caching =>
        {
            // Health responses are served from cache for up to 10 seconds, so a reported state can
            // be that old.
            caching.AddPolicy("HealthChecks", policy => policy.Expire(TimeSpan.FromSeconds(10)));
        });

        builder.Services.AddHealthChecks()
            .AddCheck("self", () => HealthCheckResult.Healthy(), ["live"]);

        builder.Services.AddCors();

        // The same settings go to minimal-API JSON, MVC JSON and a standalone
        // JsonSerializerOptions, so each serialization path names and parses properties alike.
        builder.Services.ConfigureHttpJsonOptions(options =>
        {
            ConfigureJsonSerializerOptions(options.SerializerOptions);
        });
        builder.Services.Configure<Microsoft.AspNetCore.Mvc.JsonOptions>(options =>
        {
            ConfigureJsonSerializerOptions(options.JsonSerializerOptions);
        });
        builder.Services.Configure<JsonSerializerOptions>(ConfigureJsonSerializerOptions);

        builder.Services.AddHttpClient();
        builder.Services.AddSingleton<IJobScheduler, JobScheduler>();
        // The factory hands back the registered singleton, so the hosted service and every
        // injected IJobScheduler are one instance rather than two.
        builder.Services.AddHostedService<IJobScheduler>(sp => sp.GetRequiredService<IJobScheduler>());
        builder.Services.AddSingleton<ArchiveConnectionFactory>();
        builder.Services.AddSingleton<IUploadServiceFactory, UploadServiceFactory>();
        builder.Services.AddOpenApi();

        var app = builder.Build();

        app.UseRouting();
        app.UseAntiforgery();

        AddHealthChecks(app);
        app.UseSerilogRequestLogging();
        app.MapMinimalEndpoints();

        if (app.Environment.IsDevelopment())
        {
            app.MapOpenApi("/openapi/{documentName}.json");
            app.MapScalarApiReference("scalar", options =>
                options.WithDefaultHttpClient(ScalarTarget.Http, ScalarClient.Http11));
            app.MapScalarApiReference("swagger", options =>
                options.WithDefaultHttpClient(ScalarTarget.Http, ScalarClient.Http11));
            app.UseDeveloperExceptionPage();
        }

        app.UseDefaultFiles();
        app.UseStaticFiles();
        // Any path no endpoint or static file matches returns index.html.
        app.MapFallbackToFile("/index.html");

        app.Logger.LogInformation("Starting ...");

        // The "FFmpeg" logger category matches the Information override in ConfigureLoger.
        FFmpegLoader.Initialize(app.Services.GetRequiredService<ILoggerFactory>().CreateLogger("FFmpeg"), LogLevel.Information);

        await app.RunAsync();
        HardwareDeviceManager.Cleanup();
    }

    private static void ReadArguments(string[] args)
    {
        // Both default to enabled, and each flag can only disable. Arguments must match exactly,
        // so "--without-nvidia=1" is ignored.
        bool useN = true, useI = true;
        foreach (var arg in args)
        {
            if (arg == "--without-nvidia")
            {
                useN = false;
            }
            if (arg == "--without-intel")
            {
                useI = false;
            }
        }

        if (!useN)
        {
            Console.WriteLine("Detect Disable NVIDIA");
        }

        if (!useI)
        {
            Console.WriteLine("Detect Disable INTEL QSV");
        }

        HardwareDeviceManager.UseNvidia = useN;
        HardwareDeviceManager.UseIntel = useI;
    }
    /// <summary>
    /// 写入启动 Banner
    /// </summary>
    private static void WriteBanner()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        // The two tuples are the start and end RGB colours of the gradient.
        GradientConsole.WriteGradient($"──────────  {ProgramInfo.Name} v{ProgramInfo.Version} ♦ © {ProgramInfo.BuildTimestamp.Year} ──────────", (61, 255, 255), (248, 255, 70));
        Console.WriteLine();
    }

    private static void ConfigureJsonSerializerOptions(JsonSerializerOptions options)
    {
        options.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
        options.PropertyNameCaseInsensitive = true;
        options.ReferenceHandler = ReferenceHandler.IgnoreCycles;
        options.Converters.Add(new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, allowIntegerValues: true));
        // Inserting at index 0 makes the source-generated AppJsonSerializerContext the first
        // resolver asked for type metadata.
        options.TypeInfoResolverChain.Insert(0, AppJsonSerializerContext.Default);
    }

    private static void ConfigureLoger(IServiceProvider arg1, LoggerConfiguration configuration)
    {
        // Noisy ASP.NET categories are raised to Warning. The console template shows only the text
        // after the last dot of SourceContext, with "Middleware" removed, so
        // "Microsoft.AspNetCore.Routing.EndpointMiddleware" prints "[Endpoint]". Names longer than
        // six characters get one tab before the message and shorter ones get two, which roughly
        // aligns messages.
        configuration
            .MinimumLevel.Override("Microsoft.AspNetCore.DataProtection", LogEventLevel.Warning)
            .MinimumLevel.Override("Microsoft.AspNetCore.StaticFiles.StaticFileMiddleware", LogEventLevel.Warning)
            .MinimumLevel.Override("Microsoft.AspNetCore.Hosting.Diagnostics", LogEventLevel.Warning)
            .MinimumLevel.Override("Microsoft.AspNetCore.Http.Result", LogEventLevel.Warning)
            .MinimumLevel.Override("FFmpeg", LogEventLevel.Information)
            .MinimumLevel.Override("TelreRex.Exporter.Codec.MediaDecoder.Decoder", LogEventLevel.Information)
            .MinimumLevel.Override("TelreRex.Exporter.Codec.MediaDecoder.Encoder", LogEventLevel.Information)
            .WriteTo.Console(new ExpressionTemplate(
                "[{@t:HH:mm:ss} {@l:u3}]{#if SourceContext is not null} [{Replace(Substring(SourceContext, LastIndexOf(SourceContext, '.') + 1),'Middleware','')}]{#end}{#if Length(Substring(SourceContext, LastIndexOf(SourceContext, '.') + 1))>6}\t{#else}\t\t{#end}{@m}\n{@x}",
                nameResolver: new StaticMemberNameResolver(typeof(TemplateFunctions)),
                theme: TemplateTheme.Sixteen))
            .Enrich.FromLogContext();
    }
    private static void AddHealthChecks(IEndpointRouteBuilder builder)
    {
        // An empty-prefix group lets the cache and timeout policies apply to both health endpoints
        // without repeating them.
        var group = builder.MapGroup("");
        group.CacheOutput("HealthChecks")
            .WithRequestTimeout("HealthChecks");
        group.MapHealthChecks("/health");
        // /alive runs only checks tagged "live", which is just "self" and always healthy, while
        // /health runs every registered check.
        group.MapHealthChecks("/alive", new()
        {
            Predicate = r => r.Tags.Contains("live")
        });
    }

    internal static bool ToSafeBoolean(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return false;
        }

        // Case is ignored, so "Yes" becomes "yes" and gives true, while "2" or "enabled" give
        // false.
        var lower = value.ToLower();
        return lower == "true" || lower == "1" || lower == "yes" || lower == "on";
    }
}
