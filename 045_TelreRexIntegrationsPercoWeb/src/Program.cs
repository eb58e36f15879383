using Microsoft.AspNetCore.Authentication.JwtBearer;
using TelreRex.Integrations.PercoWeb.AuthenticationSchemes;
using TelreRex.Integrations.PercoWeb.Extensions;
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Models;
using TelreRex.Integrations.PercoWeb.Reporters;
using TelreRex.Integrations.PercoWeb.Services;

// The access-control integration service: its settings are appsettings.json in the content root,
// which the settings routes write back.
var builder = WebApplication.CreateBuilder(args);
builder.Services.Configure<Configuration>(builder.Configuration);
builder.Services.Configure<PercoWebServer>(builder.Configuration.GetSection(nameof(Configuration.PercoWebServer)));
builder.Services.Configure<Credentials>(builder.Configuration.GetSection(nameof(Credentials)));
builder.Services.AddSingleton<Microsoft.Extensions.Configuration.IConfigurationRoot>(builder.Configuration);
builder.Services
    .SetupSwagger()
    .SetupWebApi()
    .SetupAnalyticsServersManager()
    .SetupPercoWebSdkService()
    .SetupPercoWebSocketService();
builder.Services.AddSingleton<IJwtProvider, JwtProvider>();
builder.Services.AddSingleton<IReportersFactory, ReportersFactory>();
builder.Services.AddScoped(typeof(IWebApiReportersFactory<>), typeof(WebApiReportersFactory<>));
builder.Services.AddSingleton<IAppInformationService, AppInformationService>();
builder.Services.AddSingleton<IConfigurationEditorService, ConfigurationEditorService>();
builder.Services.AddSingleton<IPercoWebVerificationService, PercoWebVerificationService>();
builder.Services.AddSingleton<ISynchronizeDatabaseService, SynchronizeDatabaseService>();
builder.Services.AddHostedService(r => (SynchronizeDatabaseService)r.GetRequiredService<ISynchronizeDatabaseService>());
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
    .AddJwtBearer(options => options.TokenValidationParameters = JwtProvider.CreateTokenValidator());

var app = builder.Build();
app.UseSwagger();
app.UseSwaggerUI();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

public partial class Program;
