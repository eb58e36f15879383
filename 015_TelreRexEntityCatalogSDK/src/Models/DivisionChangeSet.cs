/*
 * Optional division changes, serialized by a custom converter, with flags that default to whether
 * Type or ParentId was given.
 */
using System;
using System.Text.Json.Serialization;

using TelreRex.EntityCatalog.SDK.Serialization;

namespace TelreRex.EntityCatalog.SDK.Models;

[JsonConverter(typeof(DivisionChangeSetJsonConverter))]
public sealed record DivisionChangeSet(string? Name = null, DivisionTypeResponse? Type = null, Guid? ParentId = null)
{
	[JsonIgnore]
	public bool TypeChanged { get; init; } = Type is not null;

	[JsonIgnore]
	public bool ParentChanged { get; init; } = ParentId.HasValue;
}
