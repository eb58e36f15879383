/*
 * Delegates minimal API endpoint registration to the job route mapping.
 */
using Microsoft.AspNetCore.Routing;
using TelreRex.Exporter.Api.Controllers;

namespace TelreRex.Exporter.Api;

internal static class EndpointsMapExtensions
{
	internal static void MapMinimalEndpoints(this IEndpointRouteBuilder builder)
	{
		builder.MapJob();
	}
}
