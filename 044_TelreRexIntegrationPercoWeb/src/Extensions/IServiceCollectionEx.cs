/*
 * Registers the web API pieces: Swagger generation, controllers with their JSON options, and the
 * analytics servers manager. SetupSwagger reads the assembly's XML docs and describes polymorphic
 * models with oneOf and a "$type" discriminator taken from JsonDerivedType attributes. It also
 * declares a Bearer header scheme that every operation requires. SetupWebApi installs a custom
 * bad-request formatter plus enum and Uri converters. SetupAnalyticsServersManager makes one
 * manager instance serve under three registrations.
 */
using System.Reflection;
using System.Text.Json.Serialization;
using Microsoft.OpenApi.Models;
using TelreRex.Integration.PercoWeb.Infrastructure;
using TelreRex.Integration.PercoWeb.Infrastructure.Converters;
using TelreRex.Integration.PercoWeb.Models.Perco;
using TelreRex.Integration.PercoWeb.Services;
using System.Text.Json;
using TelreRex.Integration.PercoWeb.Interfaces;
using AnalyticsServersManager = TelreRex.Integration.PercoWeb.Services.AnalyticsServersManager;

namespace TelreRex.Integration.PercoWeb.Extensions;

public static class IServiceCollectionEx
{
    public static IServiceCollection SetupSwagger(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddSwaggerGen(c =>
        {
            // Points to AssemblyName.xml in AppContext.BaseDirectory, where the build's XML
            // documentation is expected, so controller summaries appear in the document.
            var xmlFile = $"{System.Reflection.Assembly.GetExecutingAssembly().GetName().Name}.xml";
            var xmlPath = Path.Combine(AppContext.BaseDirectory, xmlFile);
            c.IncludeXmlComments(xmlPath, includeControllerXmlComments: true);
            c.UseOneOfForPolymorphism();
            c.SelectDiscriminatorNameUsing(_ => "$type");
            // The value is looked up only among the direct base type's JsonDerivedType attributes.
            // A subtype not listed there gets null.
            c.SelectDiscriminatorValueUsing(subType =>
            {
                return subType.BaseType?.GetCustomAttributes<JsonDerivedTypeAttribute>()
                    .FirstOrDefault(x => x.DerivedType == subType)
                    ?.TypeDiscriminator.ToString();
            });
            c.DescribeAllParametersInCamelCase();
            c.SupportNonNullableReferenceTypes();
            c.NonNullableReferenceTypesAsRequired();
            c.SwaggerDoc("v1", new OpenApiInfo
            {
                Title = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name,
                Version = "1.0"
            });
            // Declared as an API key in the Authorization header, so Swagger UI sends the entered
            // text verbatim, which is why the description asks for the Bearer prefix.
            var securityScheme = new OpenApiSecurityScheme
            {
                Name = "Authorization",
                Type = SecuritySchemeType.ApiKey,
                In = ParameterLocation.Header,
                Description = "Авторизуйтесь спомощью Auth контроллера и введите полученный токен в формате Bearer <токен>",
            };
            c.AddSecurityDefinition("Bearer", securityScheme);
            // Applies the Bearer scheme to every operation in the document, the anonymous login
            // included. The empty scope list suits a non-OAuth scheme.
            c.AddSecurityRequirement(new OpenApiSecurityRequirement
            {
                {
                    new OpenApiSecurityScheme
                    {
                        Reference = new OpenApiReference {Type = ReferenceType.SecurityScheme, Id = "Bearer"}
                    },
                    new List<string>()
                }
            });
        });
        return serviceCollection;
    }

    public static IServiceCollection SetupWebApi(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddControllers()
            .ConfigureApiBehaviorOptions(options => { options.InvalidModelStateResponseFactory = BadRequestCustomFormatter.Format; })
            .AddJsonOptions(options => {
                // Result values are written as camel-case strings, and allowIntegerValues still
                // accepts numbers on input.
                options.JsonSerializerOptions.Converters.Add(
                    new JsonStringEnumConverter<Result>(
                        namingPolicy: JsonNamingPolicy.CamelCase,
                        allowIntegerValues: true));
                options.JsonSerializerOptions.Converters.Add(new UriAbsoluteJsonConverter());
            });
        
        serviceCollection.AddEndpointsApiExplorer();
        serviceCollection.AddHttpContextAccessor();
        return serviceCollection;
    }

    public static IServiceCollection SetupAnalyticsServersManager(this IServiceCollection serviceCollection)
    {
        // Only this registration creates an instance. The next two resolve it through
        // IAnalyticsServersManager and cast it, so the manager, the info service and the hosted
        // service are one object. The cast requires the implementation to remain
        // AnalyticsServersManager.
        serviceCollection.AddSingleton<IAnalyticsServersManager, AnalyticsServersManager>();
        serviceCollection.AddSingleton<IAnalyticsServersInfoService>(r => (AnalyticsServersManager)r.GetRequiredService<IAnalyticsServersManager>());
        serviceCollection.AddHostedService(r => (AnalyticsServersManager)r.GetRequiredService<IAnalyticsServersManager>());
        return serviceCollection;
    }
}
