/*
 * Turns an upload session result into one flat list of JSON objects for the response, walking
 * composite results recursively.
 */
using TelreRex.Exporter.Core;
using TelreRex.Exporter.Services;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Exporter.Api.Responses;

public sealed record UploadObjectsResponse(IReadOnlyList<JsonElement> Objects)
{
	[JsonPropertyName("objects")] 
	public IReadOnlyList<JsonElement> Objects { get; init; } = Objects;
	
	public static UploadObjectsResponse From(IUploadSessionResult result)
	{
		var merged = new List<JsonElement>();
		merged.AddRange(Flatten(result));
		
		return new UploadObjectsResponse(merged);
	}
	
	/// <summary>
	/// Only JSON results with a body contribute. For example, a composite holding one JSON result
	/// with a body and one without yields a single element.
	/// </summary>
	private static IEnumerable<JsonElement> Flatten(IUploadSessionResult result) => result switch
	{
		JsonUploadSessionResult json => json.Body is not null ? new[] { json.Body.Value } : [],
		CompositeUploadSessionResult composite => composite.Results.SelectMany(Flatten),
		_ => []
	};
}
