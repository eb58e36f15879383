/*
 * Shapes job status replies in two versions on top of shared fields for id, status, timestamps and
 * progress. V1 carries one output file and an error text. V2 carries a list of output files and
 * structured errors.
 */
using TelreRex.Exporter.Models;
using System.Text.Json.Serialization;

namespace TelreRex.Exporter.Api.Responses;

public abstract class JobResponse
{
	[JsonPropertyName("job_id")]
	public required Guid Id { get; set; } = Guid.Empty;
	
	[JsonPropertyName("status")]
	public required JobStatus Status { get; set; }
	
	[JsonPropertyName("created_at")]
	public required DateTime CreatedAt { get; set; } = DateTime.MinValue;
	
	[JsonPropertyName("completed_at")]
	public DateTime? CompletedAt { get; set; } = DateTime.MinValue;
	
	[JsonPropertyName("progress")]
	public required double Progress { get; set; }
}

public class JobResponseV1 : JobResponse
{
	[JsonPropertyName("output_file")]
	public required string OutputFile { get; set; } = string.Empty;

	[JsonPropertyName("error")]
	public string? Error { get; set; }
}

public  class JobResponseV2 : JobResponse
{
	[JsonPropertyName("output_files")]
	public required IReadOnlyList<string> OutputFiles { get; set; } = [];
	
	[JsonPropertyName("errors")]
	public IReadOnlyList<JobError>? Errors { get; set; }
}

public class JobError
{
	public string Block { get; set; } = string.Empty;
	public bool Root { get; set; }
	public JobErrorCode Code { get; set; }
	public string Message { get; set; } = string.Empty;
}
