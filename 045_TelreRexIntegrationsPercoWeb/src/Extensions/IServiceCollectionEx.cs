/*
 * Registration helpers called at startup: Swagger generation with polymorphic schemas and a bearer
 * header scheme, controllers with custom JSON and validation responses plus URL-based API
 * versioning, and the background services. Each service helper registers one singleton and then
 * resolves it again for its other roles, including the hosted-service role, so every role shares
 * one instance and its state.
 */
using Asp.Versioning;
using Asp.Versioning.ApiExplorer;
using Microsoft.IdentityModel.Tokens;
using Microsoft.OpenApi.Models;
using TelreRex.Integrations.PercoWeb.Infrastructure;
using TelreRex.Integrations.PercoWeb.Infrastructure.Converters;
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Models;
using TelreRex.Integrations.PercoWeb.Models.Perco;
using TelreRex.Integrations.PercoWeb.Services;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Extensions
{
    public static class IServiceCollectionEx
    {
        public static IServiceCollection SetupSwagger(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddSwaggerGen(c =>
            {
                // The XML docs file must sit next to the binaries and be named after the assembly;
                // the true flag also pulls in controller-level comments.
                var assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
                var fileName = $"{assemblyName}.xml";
                var xmlCommentsFile = Path.Combine(AppContext.BaseDirectory, fileName);

                c.IncludeXmlComments(xmlCommentsFile, true);
                c.UseOneOfForPolymorphism();
                // "$type" is the default discriminator property System.Text.Json writes for
                // JsonDerivedType hierarchies, so the schema matches the wire format.
                c.SelectDiscriminatorNameUsing(_ => "$type");
                // The value comes from the direct base type's JsonDerivedType attribute for this
                // subtype: with [JsonDerivedType(typeof(B), "b")] on A, subtype B gets "b"; no
                // matching attribute yields null.
                c.SelectDiscriminatorValueUsing(subType =>
                    subType.BaseType!
                        .GetCustomAttributes<JsonDerivedTypeAttribute>()
                        .FirstOrDefault(x => x.DerivedType == subType)?.TypeDiscriminator.ToString());
                c.DescribeAllParametersInCamelCase();
                c.SupportNonNullableReferenceTypes();
                c.NonNullableReferenceTypesAsRequired();
                c.SwaggerDoc("v1", new OpenApiInfo() { Title = assemblyName, Version = "v1" });

                // ApiKey rather than Http bearer, so the docs UI sends the header text verbatim
                // and the user must type the Bearer prefix.
                var securityScheme = new OpenApiSecurityScheme
                {
                    In = ParameterLocation.Header,
                    Description = "Авторизуйтесь спомощью Auth контроллера и введите полученный токен в формате Bearer <токен>",
                    Name = "Authorization",
                    Type = SecuritySchemeType.ApiKey
                };
                c.AddSecurityDefinition("Bearer", securityScheme);

                c.AddSecurityRequirement(new OpenApiSecurityRequirement
                {
                    {
                        new OpenApiSecurityScheme
                        {
                            // The reference Id must equal the name given to AddSecurityDefinition;
                            // the empty list means no scopes.
                            Reference = new OpenApiReference
                            {
                                Type = ReferenceType.SecurityScheme,
                                Id = "Bearer"
                            }
                        },
                        new List<string>()
                    }
                });
            });

            return serviceCollection;
        }

        public static IServiceCollection SetupWebApi(this IServiceCollection serviceCollection)
        {
            serviceCollection
                .AddControllers()
                .ConfigureApiBehaviorOptions(options => { options.InvalidModelStateResponseFactory = BadRequestCustomFormatter.Format; })
                .AddJsonOptions(options =>
                {
                    // Result values are written as camelCase strings, and integer values are still
                    // accepted when reading.
                    options.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter<Result>(JsonNamingPolicy.CamelCase, allowIntegerValues: true));
                    options.JsonSerializerOptions.Converters.Add(new UriAbsoluteJsonConverter());
                });
            serviceCollection.AddEndpointsApiExplorer();
            serviceCollection.AddHttpContextAccessor();

            serviceCollection
                .AddApiVersioning(options =>
                {
                    options.ReportApiVersions = true;
                })
                .AddApiExplorer(options =>
                {
                    // 'v'V formats version 1.0 as v1; substitution then fills the version route
                    // parameter so documented paths read api/v1/...
                    options.GroupNameFormat = "'v'V";
                    options.SubstituteApiVersionInUrl = true;
                });

            return serviceCollection;
        }

        public static IServiceCollection SetupAnalyticsServersManager(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddSingleton<IAnalyticsServersManager, AnalyticsServersManager>();
            // Resolving and casting the registered manager reuses its single instance, whereas
            // registering the class directly would create a second one; the cast throws if another
            // implementation is registered for the interface.
            serviceCollection.AddSingleton<IAnalyticsServersInfoService>(r => (AnalyticsServersManager)r.GetRequiredService<IAnalyticsServersManager>());
            serviceCollection.AddHostedService(r => (AnalyticsServersManager)r.GetRequiredService<IAnalyticsServersManager>());

            return serviceCollection;
        }

        public static IServiceCollection SetupPercoWebSdkService(this IServiceCollection serviceCollection)
        {
            // Registers IHttpClientFactory and its related services.
            serviceCollection.AddHttpClient();

            serviceCollection.AddSingleton<IPercoWebSdkService, PercoWebSdkService>();
            serviceCollection.AddHostedService(r => (PercoWebSdkService)r.GetRequiredService<IPercoWebSdkService>());

            return serviceCollection;
        }

        public static IServiceCollection SetupPercoWebSocketService(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddSingleton<IPercoWebSocketService, PercoWebSocketService>();
            serviceCollection.AddHostedService(r => (PercoWebSocketService)r.GetRequiredService<IPercoWebSocketService>());

            return serviceCollection;
        }
    }
}
